using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>A warning message with an OK button.</summary>
    public static class MMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
