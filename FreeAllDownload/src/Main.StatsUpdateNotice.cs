/*
 * Connects the main form to a statistics manager and to the program's update check. Each
 * statistics reporter returns early unless IsStatManagerReady allows it, then forwards its
 * arguments to one overload of statManager. Any exception from that call is logged and not
 * rethrown. OnUpdateCheckerComplete handles the result of an update check with a dialog or a
 * message box. It can also call refreshLayout, which lays out the bottom panel, status label,
 * progress bar and link in one of two arrangements. getInstallHelper creates the shared
 * DownloadInstallHelper on first use, and HandleStatusTick hides the panel again and stops that
 * helper.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;


namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
        /// <summary>
        /// Forwards an added item with its type and version string; when IsStatManagerReady is
        /// false the event is dropped without any log entry.
        /// </summary>
        private void reportItemAdded(int urlType, string downloaderVersionString)
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onMediaItemAdded(urlType, downloaderVersionString);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                // StatMgrException must be caught before the general Exception clause, or C#
                // rejects the code; it carries SystemError and CustomError codes, which are logged
                // with its text, and the IsErrorEnabled check skips building the string when error
                // logging is off.
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                // Any other failure is logged too, so a statistics problem never reaches the
                // caller.
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Reports an added item using the overload that takes a byte count.
        /// </summary>
        private void reportItemAddedBytes(int urlType, long downloadedBytes, string downloaderVersionString)
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onMediaItemAdded(urlType, downloadedBytes);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Reports a finished download by URL type alone, with the same guard and logging as the
        /// other reporters.
        /// </summary>
        private void reportItemDownloaded(int urlType)
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onMediaItemDownloaded(urlType);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Reports a finished download through the overload that takes only a bool flag.
        /// </summary>
        private void reportItemDownloadedState(bool withLuxerror)
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onMediaItemDownloaded(withLuxerror);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Public entry point that reports a finished download with its type and byte count.
        /// </summary>
        public void statistics_onMediaItemDownloaded(int urlType, long downloadedBytes)
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onMediaItemDownloaded(urlType, downloadedBytes);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Reports a finished download through the overload that takes the type and a version
        /// string.
        /// </summary>
        private void reportItemDownloadedWithUrl(int urlType, string downloaderVersionString)
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onMediaItemDownloaded(urlType, downloaderVersionString);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        private void reportItemDownloadedDetailed(int urlType, long downloadedBytes, string downloaderVersionString)
        {
            // Like the other reporters, nothing is reported unless the manager is ready and the
            // CollectStatistics option is on.
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onMediaItemDownloaded(urlType, downloadedBytes, downloaderVersionString);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Chooses the manager overload by url: null or "" goes to the single-argument call, so
        /// callers that omit url report only the error code, while a non-empty url is passed along
        /// with it.
        /// </summary>
        public void statistics_onDownloadMediaItemFailed(int errorCode, string url = "")
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                if (string.IsNullOrEmpty(url)) {
                    this.statManager.onDownloadMediaItemFailed(errorCode);
                } else {
                    this.statManager.onDownloadMediaItemFailed(errorCode, url);
                }
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Reports a conversion failure by its error code.
        /// </summary>
        public void statistics_onConvertMediaItemFailed(int errorCode)
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.onConvertMediaItemFailed(errorCode);
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Asks the manager to flush collected statistics; a failure is logged only, so the caller
        /// cannot tell whether the flush happened.
        /// </summary>
        private void flushStatistics()
        {
            if (!IsStatManagerReady()) {
                return;
            }

            try {
                this.statManager.flushStatistics();
            } catch (AlnoZa.SlibPinv.StatMgrException statEx) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr, SystemError:" + statEx.SystemError + ", CustomError:" + statEx.CustomError + ", Description: " + statEx);
                }
            } catch (Exception ex) {
                if (DvsMain.Log.IsErrorEnabled) {
                    DvsMain.Log.Error("SlibPinv.StatMgr: " + ex);
                }
            }
        }

        /// <summary>
        /// Hides the panel, status label and progress bar, re-runs layout, then stops the install
        /// helper; getInstallHelper creates the helper if none exists yet, so a stop can be issued
        /// on a fresh instance.
        /// </summary>
        private void HandleStatusTick(object sender, EventArgs e)
        {
            SetControlVisible(bottomPanel, false);
            SetControlVisible(statusLabel, false);
            SetControlVisible(progressBar, false);
            LayoutControls2();
            getInstallHelper().Stop();
        }

        /// <summary>
        /// With false (the default), sets up the update notice: progressLabel shows the new-version
        /// message, detailsLink sits beside it, and the panel is anchored to the top of
        /// downloadList. With true, sets up the progress view: the panel sits above headerLabel,
        /// the progress bar is shown, and the panel is anchored to the bottom.
        /// </summary>
        private void refreshLayout(bool bNewVersionAvailable = false)
		{
            if (!bNewVersionAvailable) {
                // The formatted message includes the program's readable name, obtained from
                // legacyDvsProgId.
                SetControlText(progressLabel, FormatString(GetNewVersionAvailableMessage(), AlnoZa.Utils.Programs.GetHumanName(legacyDvsProgId)));
                SetControlVisible(detailsLink, true);
                // The link starts at the label's right edge, one pixel higher; for example, a
                // label at left 10, width 200, top 50 puts the link at (210, 49).
                SetControlLocation(detailsLink, new System.Drawing.Point(GetControlLeft(progressLabel) + GetControlWidth(progressLabel), GetControlTop(progressLabel) - 1));
                SetControlText(detailsLink, GetDownloadItNowText());
                SetControlTop(bottomPanel, GetControlTop(downloadList));
                // Subtracting ScrollerWidth keeps the panel from covering the list's scrollbar.
                SetControlWidth(bottomPanel, GetControlWidth(downloadList) - downloadList.ScrollerWidth);
                SetControlWidth(statusLabel, GetControlWidth(bottomPanel));
                SetControlVisible(logoPictureBox, true);
                SetControlTop(statusLabel, GetControlTop(bottomPanel) + GetControlHeight(bottomPanel));
                // Visibility follows the update result only when a checker exists; with no checker
                // the panel and label keep their current visibility.
                if (updateChecker != null) {
                    SetControlVisible(bottomPanel, updateChecker.Result == AlnoZa.Utils.UpdateCheckResult.UpdateIsAvailable);
                    SetControlVisible(statusLabel, updateChecker.Result == AlnoZa.Utils.UpdateCheckResult.UpdateIsAvailable);
                }
                SetControlAnchor(bottomPanel, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            } else {
                SetControlVisible(bottomPanel, true);
                // The panel's bottom edge meets the header's top; for example, header top 300 and
                // panel height 40 give a panel top of 260.
                SetControlTop(bottomPanel, GetControlTop(headerLabel) - GetControlHeight(bottomPanel));
                SetControlWidth(bottomPanel, GetControlWidth(downloadList) - downloadList.ScrollerWidth + 2);
                SetControlTop(statusLabel, GetControlTop(bottomPanel) - 1);
                SetControlWidth(statusLabel, GetControlWidth(bottomPanel));
                // The progress bar starts at position 1 rather than empty.
                progressBar.Position = 1;
                SetControlVisible(progressBar, true);
                SetControlVisible(logoPictureBox, false);
                SetControlText(progressLabel, StringTable.GetString(30592));
                SetControlVisible(detailsLink, false);
                SetControlAnchor(bottomPanel, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            }
            // The status label copies whichever anchor the panel received, so both move together
            // when the form is resized.
            SetControlAnchor(statusLabel, GetControlAnchor(bottomPanel));
            LayoutControls2();
        }

        /// <summary>
        /// Handles three results: an available update, no update while the form is visible, and no
        /// connection; any other result does nothing.
        /// </summary>
        protected override void OnUpdateCheckerComplete(AlnoZa.Utils.UpdateCheckResult result, string sNewVersion)
        {
            if (result == AlnoZa.Utils.UpdateCheckResult.UpdateIsAvailable) {
                // When the install helper is already running, no dialog is shown and the layout is
                // left as it is.
                if (getInstallHelper().IsRunning) {
                    return;
                }

                GetFileVersion(GetFileVersionInfo(GetExecutablePath()));
                // x stays 0 if the dialog throws, so that case falls through to the notice layout,
                // just like any answer other than 3.
                int x = 0;
                try {
                    x = AlnoZa.Utils.dlforms.showUpdateAvailable(updateChecker.sWhatsNew, AlnoZa.Utils.Programs.GetHumanName(legacyDvsProgId));
                } catch (Exception ex) {
                    DvsMain.Log.Error("showUpdateAvailable Error - " + GetExceptionMessage(ex));
                }

                // An answer of 3 goes straight to OnStartClick with a null EventArgs and skips the
                // notice layout.
                if (x == 3) {
                    OnStartClick(this, null);
                    return;
                }

                // refreshLayout with the default false builds the notice, and the next two lines
                // show the panel and label whatever visibility refreshLayout set from the checker
                // result.
                refreshLayout();
                SetControlVisible(bottomPanel, true);
                SetControlVisible(statusLabel, true);
                return;
            }

            // The up-to-date message appears only while the form itself is visible.
            if (result == AlnoZa.Utils.UpdateCheckResult.UpdateIsNotAvailable && IsControlVisible(this)) {
                ShowMessageBoxWithIcon(GetVersionUpToDateText(), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (result == AlnoZa.Utils.UpdateCheckResult.NoConnection) {
                // Puts updateChecker.LastErrorCode into the failure message, then replaces one
                // string-table entry with another in that text before showing it.
                string msg = (string)ReplaceText(FormatString(GetUpdateCheckFailedMessage(), updateChecker.LastErrorCode), StringTable.GetString(30732), StringTable.GetString(30740));
                ShowMessageBoxWithOwner(this, msg, GetConnectionErrorText(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Creates the helper once, on first call, and wires its progress, completion and error
        /// callbacks to UpdateProgress, CheckForUpdates and ApplyPanelState only then; later calls
        /// return the same instance, so the handlers are never attached twice.
        /// </summary>
        private DownloadInstallHelper getInstallHelper()
        {
            if (downloadInstallHelper == null) {
                downloadInstallHelper = new DownloadInstallHelper(DvsMain.Log, legacyDvsProgId);
                downloadInstallHelper.progressEventHandler = new DownloadInstallHelper.OnProgressEventHandler(UpdateProgress);
                downloadInstallHelper.completedEventHandler = new DownloadInstallHelper.OnCompletedEventHandler(CheckForUpdates);
                downloadInstallHelper.errorEventHandler = new DownloadInstallHelper.OnErrorEventHandler(ApplyPanelState);
            }

            return this.downloadInstallHelper;
        }
    }
}
