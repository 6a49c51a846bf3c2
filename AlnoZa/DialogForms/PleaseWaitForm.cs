using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A small modal "please wait" window shown while the program works; it closes when the work
    /// calls CloseForm (from any thread) or when its time is up.
    /// </summary>
    public class PleaseWaitForm : Form
    {
        private readonly Form owner;
        private readonly Timer timeoutTimer;

        public PleaseWaitForm(Form owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(260, 70);
            Text = "Please wait";

            Label label = new Label();
            label.Text = "Please wait...";
            label.AutoSize = true;
            label.Location = new Point(12, 10);
            Controls.Add(label);

            ProgressBar bar = new ProgressBar();
            bar.Style = ProgressBarStyle.Marquee;
            bar.Location = new Point(12, 34);
            bar.Size = new Size(236, 18);
            Controls.Add(bar);

            timeoutTimer = new Timer();
            timeoutTimer.Tick += delegate { CloseForm(); };
        }

        /// <summary>Shows the window modally with its top-left corner at location, for at most timeout milliseconds.</summary>
        public DialogResult ShowModal(int timeout, Point location)
        {
            Location = location;
            timeoutTimer.Interval = Math.Max(1, timeout);
            timeoutTimer.Start();
            try
            {
                return ShowDialog(owner);
            }
            finally
            {
                timeoutTimer.Stop();
            }
        }

        /// <summary>Closes the window if it is shown; may be called from any thread.</summary>
        public void CloseForm()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(CloseForm));
                return;
            }
            timeoutTimer.Stop();
            if (Visible)
            {
                Close();
            }
        }
    }
}
