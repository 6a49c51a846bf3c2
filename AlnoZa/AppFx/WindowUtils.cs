using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    public static class WindowUtils
    {
        /// <summary>Places form in the middle of parent.</summary>
        public static void CenterToParent(Form form, Form parent)
        {
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(parent.Left + (parent.Width - form.Width) / 2, parent.Top + (parent.Height - form.Height) / 2);
        }

        /// <summary>
        /// Makes form a fixed dialog box: no minimize or maximize box, not in the task bar, centred on its
        /// parent (else on the screen), and sized to its content when autoSize.
        /// </summary>
        public static void MakeDialog(Form form, bool centerOnParent = true, bool autoSize = true)
        {
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = centerOnParent ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            if (autoSize)
            {
                form.AutoSize = true;
                form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            }
        }

        /// <summary>A padded top-down panel that holds message, a label that wraps at 400 pixels.</summary>
        public static FlowLayoutPanel NewMessageLayout(Label message)
        {
            FlowLayoutPanel layout = new FlowLayoutPanel();
            layout.FlowDirection = FlowDirection.TopDown;
            layout.AutoSize = true;
            layout.Padding = new Padding(10);
            message.AutoSize = true;
            message.MaximumSize = new Size(400, 0);
            layout.Controls.Add(message);
            return layout;
        }
    }
}
