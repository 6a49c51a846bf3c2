/*
 * Covers the update-check and installer flow of the main window, along with several small event
 * handlers. Methods that can be called from worker threads (UpdateProgress, CheckForUpdates,
 * ApplyPanelState) first re-invoke themselves on the UI thread through Invoke, so control access
 * always happens on the thread that owns the controls. CheckForUpdates hides the bottom status
 * panel and shows an update choice dialog. Depending on the choice, it stores the installer path,
 * opens a web page, or launches the installer and exits, with a fallback prompt if launching keeps
 * failing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using Microsoft.Win32;
using Timer = System.Windows.Forms.Timer;

namespace FreeAllDownload
{
    public partial class Main : AlnoZa.AppFx.DvsMain
    {
        /// <summary>
        /// Only disposes the designer components container when called from Dispose(), not from the
        /// finalizer, then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region setDownloadProgressbar

        /// <summary>
        /// Drops updates while the bar is hidden and truncates the value to an int, so 42.7 shows
        /// as 42.
        /// </summary>
        private void UpdateProgress(double value)
        {
            if (InvokeRequired)
            {
                VoidDoubleDelegate del = UpdateProgress;
                Invoke(del, value);
                return;
            }
            if (!progressBar.Visible)
            {
                return;
            }
            progressBar.Position = (int)value;
            RefreshControl(progressBar);
        }
        #endregion

        #region checkUpdates

        /// <summary>
        /// The dialog result picks the path. A result of 1 or 6 records the helper's output
        /// filename in the registry for later. A result of 3 opens the company root page. A result
        /// of 2 tries to launch the installer. Any other value does nothing.
        /// </summary>
        private void CheckForUpdates()
        {
            RegistryKey settingsKey = (RegistryKey)OpenRegistrySubKeyDefault(Registry.CurrentUser, StringTable.GetHiddenString(30746));
            GetRegistryValue(settingsKey, StringTable.GetHiddenString(30842));
            CloseRegistryKey(settingsKey);

            if (InvokeRequired)
            {
                VoidDelegate del = CheckForUpdates;
                Invoke(del);
                return;
            }

            bottomPanel.Visible = false;
            statusLabel.Visible = false;
            progressBar.Visible = false;

            int attempt;
            string installerPath = getInstallHelper().OutputFilename;
            string uiCulture = Thread.CurrentThread.CurrentUICulture.Name;
            string appTitle = getAppTitleWithShortVersion();

            int choice = dlforms.showUpdateSelectionForm((uint)Handle.ToInt32(), LocaleUtils.csharpLangToQtLang(uiCulture), appTitle);
            if (choice == 1 || choice == 6)
            {
                Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), StringTable.GetHiddenString(30860), installerPath);
                return;
            }
            if (choice == 3)
            {
                Process.Start(DvsUrls.CompanyRootUrl);
                return;
            }
            if (choice != 2)
            {
                return;
            }

            // Up to six launch attempts (0 through 5). A successful start exits the application
            // and breaks out of the loop, leaving attempt at 5 or less.
            for (attempt = 0; attempt <= 5; ++attempt)
            {
                try
                {
                    var updater = new Process();
                    updater.StartInfo.FileName = installerPath;
                    updater.Start();
                    // Registry cleanup failures are swallowed so they can't stop the exit that
                    // follows a successful launch.
                    try
                    {
                        Regedit regedit = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.GetRegKey(Programs.ID.FreeStudio), false);
                        if (regedit.Open(true))
                        {
                            regedit.DeleteValue(StringTable.GetHiddenString(30898), false);
                        }
                    }
                    catch
                    {
                    }

                    ExitApplication();
                    break;
                }
                catch (Exception Ex)
                {
                    // A failed start is only logged, and the loop retries immediately.
                    DvsMain.Log.Debug(StringTable.GetHiddenString(30936) + attempt + StringTable.GetHiddenString(31002) + Ex.ToString());
                }
            }

            // Attempt reaches 6 only when all six starts threw, which is the only case that falls
            // through to the manual download prompt.
            if (attempt <= 5)
            {
                return;
            }

            DialogResult Result = MessageBox.Show((string)GetNewVersionFoundMessage(), GetMessageCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (Result != DialogResult.Yes)
            {
                return;
            }

            Process browser = new Process();
            var paramStr = Programs.GetProgramPageUrlSubstring(legacyDvsProgId);
            var langCode = GetInternalLanguageCode(locMgr.CurrentCulture);
            string url;
            // Without a language code the URL is the root plus the program page part. Otherwise
            // the code and a separator string are inserted between them.
            if (string.IsNullOrEmpty(langCode))
            {
                url = DvsUrls.CompanyRootUrl + paramStr;
            }
            else
            {
                url = DvsUrls.CompanyRootUrl + langCode + StringTable.GetHiddenString(31012) + paramStr;
            }
            browser.StartInfo.FileName = url;
            browser.Start();
        }

        #endregion

        /// <summary>
        /// Logs the given state as an error and hides the progress panel. It has no other effect on
        /// the UI.
        /// </summary>
        private void ApplyPanelState(int state)
        {
            if (InvokeRequired)
            {
                VoidIntDelegate del = ApplyPanelState;
                Invoke(del, state);
                return;
            }

            DvsMain.Log.Error("error = " + state);
            bottomPanel.Visible = false;
            statusLabel.Visible = false;
            progressBar.Visible = false;
        }

        /// <summary>
        /// Clicks while the install helper is already running are ignored. The layout is refreshed
        /// before starting so the progress area is in place first.
        /// </summary>
        private void OnStartClick(object sender, EventArgs e)
        {
            if (!getInstallHelper().IsRunning)
            {
                refreshLayout(true);
                getInstallHelper().Start();
            }
        }

        /// <summary>
        /// Runs the status tick handler once at load instead of waiting for the first timer tick.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            HandleStatusTick(sender, e);
        }

        /// <summary>
        /// Persists the menu item's current checked state under the property's name.
        /// </summary>
        private void SaveDownloadSubtitlesOption(object sender, EventArgs e)
        {
            GetProvider().set(PropertyNames.DownloadSubtitles.ToString(), (IsMenuItemChecked(downloadSubtitlesMenuItem)));
        }

        private void SaveFullDetectionOption(object sender, EventArgs e)
        {
            GetProvider().set(PropertyNames.FullDetection.ToString(), (IsMenuItemChecked(fullDetectionItem)));
        }

        /// <summary>
        /// Stopping the timer first makes this a one-shot tick. A tag of 1 selects the tutor
        /// variant of the premium offer.
        /// </summary>
        private void OnAnimationTimerTick(object sender, EventArgs e)
        {
            StopTimer(animationTimer);
            bool isTimerTutor = (int)GetTimerTag(sender as Timer) == 1;
            ShowPremiumOffer(isTimerTutor);
        }

        /// <summary>
        /// Holds syncLock2 while checking and removing so the item count can't change in between.
        /// An empty list is left untouched.
        /// </summary>
        private void SelectFirstItem(object sender, EventArgs e)
        {
            lock (syncLock2)
            {
                if (downloadList.Items.Count > 0)
                {
                    RemoveItem(downloadList.Items[0], false);
                    UpdateEmptyState();
                }
            }
        }

        /// <summary>
        /// Same start logic as OnStartClick, triggered from the link label.
        /// </summary>
        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (false == getInstallHelper().IsRunning)
            {
                refreshLayout(true);
                getInstallHelper().Start();
            }
        }

        /// <summary>
        /// The Premium tab must be selected before LoadSettings so the options form opens on it.
        /// </summary>
        private void ShowPremiumOptions(object sender, EventArgs e)
        {
            GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Premium);
            LoadSettings(sender, e);
        }
    }
}
