using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Resources;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Warns that the AVG antivirus is running and may slow down or break downloads, with a
    /// "don't ask again" check box.
    /// </summary>
    public class AVGDialogForm : LocalizableForm
    {
        private readonly Form owner;
        private readonly Label messageLabel = new Label();
        private readonly CheckBox dontShowCheck = new CheckBox();

        public AVGDialogForm(Form owner)
        {
            this.owner = owner;

            WindowUtils.MakeDialog(this);

            FlowLayoutPanel layout = WindowUtils.NewMessageLayout(messageLabel);
            dontShowCheck.AutoSize = true;
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;

            layout.Controls.Add(dontShowCheck);
            layout.Controls.Add(okButton);
            Controls.Add(layout);
            AcceptButton = okButton;

            SetCulture(null);
        }

        public override void SetCulture(string culture)
        {
            Text = CommonData.Warning;
            messageLabel.Text = "The AVG antivirus is running. It may slow down or block downloads.";
            dontShowCheck.Text = CommonData.DontAskAgain;
        }

        /// <summary>Shows the warning; bDontShowAgain is the check box's state, in and out.</summary>
        public DialogResult ShowModal(ref bool bDontShowAgain)
        {
            dontShowCheck.Checked = bDontShowAgain;
            DialogResult result = ShowDialog(owner);
            bDontShowAgain = dontShowCheck.Checked;
            return result;
        }
    }
}
