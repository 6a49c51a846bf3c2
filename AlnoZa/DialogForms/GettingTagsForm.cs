using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The modal "getting tags" window shown while a worker thread looks up tags. The worker may
    /// report the file it scans and close the window from its own thread, also before the window
    /// has shown: both are picked up by a timer on the UI thread.
    /// </summary>
    public class GettingTagsForm : Form
    {
        private readonly Form owner;
        private readonly Label fileLabel;
        private readonly ProgressBar progressBar;
        private readonly Timer pollTimer;
        private readonly object sync = new object();
        private string scannedFileName;
        private bool closeRequested;

        /// <summary>True: the window has no close box and goes only when the work closes it.</summary>
        public bool IsAutoClosing;

        public GettingTagsForm(Form owner)
        {
            this.owner = owner;
            Text = "Getting tags";
            WindowUtils.MakeDialog(this, true, false);
            ClientSize = new Size(360, 80);

            fileLabel = new Label();
            fileLabel.AutoEllipsis = true;
            fileLabel.SetBounds(12, 12, 336, 20);
            progressBar = new ProgressBar();
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.SetBounds(12, 42, 336, 20);
            Controls.Add(fileLabel);
            Controls.Add(progressBar);

            pollTimer = new Timer();
            pollTimer.Interval = 200;
            pollTimer.Tick += OnPollTimerTick;
        }

        /// <summary>Shows the window modally over the owner, naming the file; returns when the window is closed.</summary>
        public void ShowModal(string fileName)
        {
            fileLabel.Text = fileName;
            ControlBox = !IsAutoClosing;
            ShowDialog(owner);
        }

        /// <summary>Names the file being scanned; may be called from any thread.</summary>
        public void SetScannedFileName(string fileName)
        {
            lock (sync)
            {
                scannedFileName = fileName;
            }
        }

        /// <summary>Closes the window; may be called from any thread, also before it has shown.</summary>
        public void CloseForm()
        {
            lock (sync)
            {
                closeRequested = true;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            pollTimer.Start();
            OnPollTimerTick(this, EventArgs.Empty);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            pollTimer.Stop();
            base.OnFormClosed(e);
        }

        private void OnPollTimerTick(object sender, EventArgs e)
        {
            string fileName;
            bool close;
            lock (sync)
            {
                fileName = scannedFileName;
                close = closeRequested;
            }
            if (fileName != null && fileLabel.Text != fileName)
            {
                fileLabel.Text = fileName;
            }
            if (close)
            {
                pollTimer.Stop();
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                pollTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
