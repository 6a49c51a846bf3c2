/*
 * Decides whether the app may exit and shows the report dialog. It also handles that dialog's link
 * clicks. ConfirmExit asks the user only when some download item reports IsEmpty, and it runs
 * CleanupOutputFiles when they agree. ShowLinkedMessageBox builds five labels and sizes a
 * CommonLinkedMsgBox to the widest one. Its OK handler opens the selected link, stops downloads
 * and exits, in that order. The remaining handlers open the support URL or a link's own URL,
 * switch the options form to its proxy tab, or start a reporter executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region MsgBox

        private bool ConfirmExit()
        {
            var needDialog = false;
            // The scan stops at the first empty item, since one is enough to require confirmation.
            // An empty list skips the dialog and permits exit.
            foreach (DliItem item in downloadList.Items)
            {
                if (item.IsEmpty())
                {
                    needDialog = true;

                    break;
                }
            }
            if (!needDialog)
            {
                return true;
            }

            var buffer = $"{Resource.unDigeoConfirmText} \n{Resource.unDigeoInqSavePath}";
            var result = MessageBoxEx.Show(this, buffer, Resource.unDigeoConfirm,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            // Any answer other than Yes cancels the exit and leaves the output files untouched.
            if (result != DialogResult.Yes)
            {
                return false;
            }

            // Passing null here means no single item is singled out for cleanup; exit is then
            // permitted.
            CleanupOutputFiles(null);
            return true;
        }

        #endregion MsgBox

        #region End

        private void ShowLinkedMessageBox()
        {
            var linkLabels = new List<Control>();

            var stLinkLabelReport = new Label();
            stLinkLabelReport.AutoSize = true;
            // The first four labels are spaced 26 pixels apart vertically; the proxy label sits
            // lower, at 125, and has no leading space in its text.
            stLinkLabelReport.Location = new Point(12, 15);
            stLinkLabelReport.Name = "stLinkLabelReport";
            stLinkLabelReport.Size = new Size(353, 17);
            stLinkLabelReport.TabStop = true;
            stLinkLabelReport.Text = " " + Resource.unReport;

            var stLinkLabelSupport = new Label();
            stLinkLabelSupport.AutoSize = true;
            stLinkLabelSupport.Location = new Point(12, 41);
            stLinkLabelSupport.Name = "stLinkLabelSupport";
            stLinkLabelSupport.Size = new Size(389, 17);
            stLinkLabelSupport.TabStop = true;
            stLinkLabelSupport.Text = " " + Resource.unReportQuestion;

            var stLinkLabelSupportError = new Label();
            stLinkLabelSupportError.AutoSize = true;
            stLinkLabelSupportError.Location = new Point(12, 67);
            stLinkLabelSupportError.Name = "stLinkLabelSupportError";
            stLinkLabelSupportError.Size = new Size(388, 13);
            stLinkLabelSupportError.TabStop = true;
            stLinkLabelSupportError.Text = " " + Resource.unReportError;

            var stLinkLabelUserActivity2 = new Label();
            stLinkLabelUserActivity2.AutoSize = true;
            stLinkLabelUserActivity2.Location = new Point(12, 93);
            stLinkLabelUserActivity2.Name = "stLinkLabelUserActivity2";
            stLinkLabelUserActivity2.Size = new Size(420, 17);
            stLinkLabelUserActivity2.TabStop = true;
            stLinkLabelUserActivity2.Text = " " + Resource.unReportActivity;

            var stLinkLabelSetProxy = new Label();
            stLinkLabelSetProxy.AutoSize = true;
            stLinkLabelSetProxy.Location = new Point(12, 125);
            stLinkLabelSetProxy.Name = "stLinkLabelSetProxy";
            stLinkLabelSetProxy.Size = new Size(420, 17);
            stLinkLabelSetProxy.TabStop = true;
            stLinkLabelSetProxy.Text = Resource.unReportProxyInfo;

            linkLabels.Add(stLinkLabelReport);
            linkLabels.Add(stLinkLabelSupport);
            linkLabels.Add(stLinkLabelSupportError);
            linkLabels.Add(stLinkLabelUserActivity2);
            linkLabels.Add(stLinkLabelSetProxy);

            var maxWidth = 0f;

            // Measures each label's text in its own font to find the widest one, so the dialog
            // fits the longest line.
            foreach (var ctrl in linkLabels)
            {
                var bounds = GetGraphics().MeasureString(ctrl.Text, ctrl.Font);
                if (bounds.Width > maxWidth)
                {
                    maxWidth = bounds.Width;
                }
            }

            var commonLinkedMsgBox = new CommonLinkedMsgBox(this);
            // The integer cast truncates the width before the 50-pixel margin is added. For
            // example, a widest measurement of 380.7 gives a width of 380 + 50 = 430. The height
            // is fixed at 235.
            commonLinkedMsgBox.Size = new Size((int)maxWidth + 50, 235);
            commonLinkedMsgBox.Text = Resource.unReportTitle;
            commonLinkedMsgBox.onBtnOkClicked += HandleOkClicked;
            commonLinkedMsgBox.Show(linkLabels, CommonLinkedMsgBox.Buttons.OkLater);
        }

        /// <summary>
        /// Order matters: the link opens first, then downloads are stopped before the application
        /// exits.
        /// </summary>
        private void HandleOkClicked(object sender, EventArgs e)
        {
            OpenSelectedInBrowser(sender, e);
            StopDownloads();
            ExitApplication();
        }

        private void CleanUpAndClose(object sender, EventArgs e)
        {
            StopDownloads();
            ExitApplication();
        }

        private void OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var reportProblem = DvsUrls.SupportUrl;
            // A nonzero return from OpenUrlInBrowser is treated as failure; it is only logged, not
            // shown to the user.
            if (NetUtils.OpenUrlInBrowser(reportProblem) != 0)
            {
                Log.Error("Unable to open link " + reportProblem + " in browser");
            }
        }

        private void OnProxyLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The tab and focus are set on the options form before LoadSettings runs, with this
            // form as the sender and no event args.
            GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Proxy);
            GetOptionsForm().SetFocusToProxyOptions();
            LoadSettings(this, null);
        }

        private void OnLinkDataClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The as-cast yields null when LinkData is not a string, and that null is passed to
            // OpenUrlInBrowser.
            var reportProblem = e.Link.LinkData as string;
            if (NetUtils.OpenUrlInBrowser(reportProblem) != 0)
            {
                Log.Error("Unable to open link " + reportProblem + " in browser");
            }
        }

        private void OnUserActivityLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var executable = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, "DVSReporter.exe");
            // A missing reporter executable is ignored silently. When present, it is started
            // without arguments and not waited on.
            if (!File.Exists(executable))
            {
                return;
            }
            var processStartInfo = new ProcessStartInfo(executable);
            Process.Start(processStartInfo);
        }

        #endregion End
    }
}
