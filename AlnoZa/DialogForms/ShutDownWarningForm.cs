using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Resources;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Warns, when the downloads are done and "shut down when done" is on, that the computer is
    /// about to shut down. OK (or the end of the count-down) lets the shutdown go on; Cancel
    /// stops it.
    /// </summary>
    public class ShutDownWarningForm : LocalizableForm
    {
        private const int CountDownSeconds = 30;

        private readonly Form owner;
        private readonly Label messageLabel = new Label();
        private readonly Timer countDownTimer = new Timer();
        private int secondsLeft;

        public ShutDownWarningForm(Form owner)
        {
            this.owner = owner;

            WindowUtils.MakeDialog(this);
            TopMost = true;

            FlowLayoutPanel layout = WindowUtils.NewMessageLayout(messageLabel);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);

            layout.Controls.Add(buttons);
            Controls.Add(layout);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            countDownTimer.Interval = 1000;
            countDownTimer.Tick += OnCountDownTick;
        }

        public override void SetCulture(string culture)
        {
            Text = CommonData.Warning;
            messageLabel.Text = string.Format("All downloads are finished. The computer will shut down in {0} seconds.", secondsLeft);
        }

        /// <summary>Shows the warning; OK when the shutdown may go on (also when nobody answers in time).</summary>
        public DialogResult ShowModal()
        {
            secondsLeft = CountDownSeconds;
            SetCulture(null);
            countDownTimer.Start();
            try
            {
                return ShowDialog(owner);
            }
            finally
            {
                countDownTimer.Stop();
            }
        }

        private void OnCountDownTick(object sender, EventArgs e)
        {
            secondsLeft--;
            SetCulture(null);
            if (secondsLeft <= 0)
            {
                countDownTimer.Stop();
                DialogResult = DialogResult.OK;
            }
        }
    }
}
