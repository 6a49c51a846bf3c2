/*
 * Shows a modal notice that all downloads are done, with one button to open the output folder and
 * one to close. The constructor builds the layout once and sets the texts through SetCulture.
 * ShowModal must be called for each showing: it stores the folder that the open button later
 * passes to Process.Start, and it disables that button when the folder is null or empty. Both
 * buttons end the dialog with OK, and a failure to open the folder is only logged.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Resources;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Tells the user, in the non-visual access mode, that every download has finished, with a
    /// button that opens the output folder.
    /// </summary>
    public class DownloadCompleteForm : LocalizableForm
    {
        private readonly Form owner;
        private readonly Label messageLabel = new Label();
        private readonly Button openFolderButton = new Button();
        private readonly Button closeButton = new Button();
        /// <summary>
        /// Set by ShowModal before the dialog appears and read by OnOpenFolderClick.
        /// </summary>
        private string outputFolder;

        public DownloadCompleteForm(Form owner)
        {
            this.owner = owner;

            WindowUtils.MakeDialog(this);

            FlowLayoutPanel layout = WindowUtils.NewMessageLayout(messageLabel);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            openFolderButton.AutoSize = true;
            openFolderButton.Click += OnOpenFolderClick;
            closeButton.AutoSize = true;
            // Close is both AcceptButton and CancelButton, so Enter, Escape and a click all return
            // OK.
            closeButton.DialogResult = DialogResult.OK;
            buttons.Controls.Add(openFolderButton);
            buttons.Controls.Add(closeButton);

            layout.Controls.Add(buttons);
            Controls.Add(layout);
            AcceptButton = closeButton;
            CancelButton = closeButton;

            // The argument is not read: the caption comes from CommonData and the other texts are
            // fixed English.
            SetCulture(null);
        }

        public override void SetCulture(string culture)
        {
            Text = CommonData.Information;
            messageLabel.Text = "All downloads are complete.";
            openFolderButton.Text = "Open folder";
            closeButton.Text = "Close";
        }

        /// <summary>Shows the notice; the folder button opens outputFolder.</summary>
        public DialogResult ShowModal(string outputFolder)
        {
            this.outputFolder = outputFolder;
            openFolderButton.Enabled = !string.IsNullOrEmpty(outputFolder);
            return ShowDialog(owner);
        }

        private void OnOpenFolderClick(object sender, EventArgs e)
        {
            try
            {
                // Process.Start with a folder path lets the shell open the folder in its file
                // browser.
                Process.Start(outputFolder);
            }
            catch (Exception ex)
            {
                DvsMain.Log.Error("DownloadCompleteForm: cannot open the output folder: " + ex.Message);
            }
            // The dialog closes with OK even when opening the folder failed.
            DialogResult = DialogResult.OK;
        }
    }
}
