using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>The base of the framework's message windows (Main.PostDownload names it MsgForm).</summary>
    public class DvsMsgForm : Form
    {
    }
}
