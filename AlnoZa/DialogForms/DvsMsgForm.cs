using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>The base of the framework's message windows (Main.10 names it MsgForm).</summary>
    public class DvsMsgForm : Form
    {
    }
}
