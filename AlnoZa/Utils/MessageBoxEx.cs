/*
 * Three Show overloads, each passing the owner, text, caption and the chosen buttons, icon and
 * default button unchanged to the matching MessageBox.Show. The caller gets the system dialog's
 * DialogResult back as is, and text comes before caption as in the system call.
 */
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>The program's message box: hands on to the system's MessageBox.</summary>
    public static partial class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, text, caption, buttons);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }
}
