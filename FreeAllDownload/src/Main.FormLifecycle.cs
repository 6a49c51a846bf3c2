/*
 * Drives the main window's lifecycle: startup loading, first showing, activation and the layout of
 * its controls on resize. HandleStartupLoad reads proxy settings, starts a background update check
 * and cleanup timer, may show a one-time third-party warning, then restores the saved form height.
 * HandleFormShown runs the later startup steps in a fixed order, ending with loading any URL given
 * on the command line. UpdateGui switches labels and visibility by program ID. HandleResize sizes
 * the download list and optional web banner, then hands off to LayoutControls2, which centres the
 * content and startup panels.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using locMgr = AlnoZa.AppFx.LanguageManager;
using Defs = AlnoZa.AppFxApi.Defs;
using Strings = StringTable.StringTable;

namespace FreeAllDownload
{
    // ----------------------------------------------------------
    public partial class Main : DvsMain
    {
        // ----------------------------------------------------------
        private void HandleStartupLoad(object sender, EventArgs e)
        {
            ReadProxySettingsFromRegistry();

            // The update check runs on its own thread so the form can finish loading; the boolean
            // argument is handed to CheckForUpdate.
            workerThread = new Thread(new ParameterizedThreadStart(CheckForUpdate));
            workerThread.Start(true);

            cleanupTimer.Start();

            BrowserHelper.SetLogger(Log);

            bool dont_show_tcf = GetProvider().getBool(PropertyNames.DontShow3rdPartyWarning.ToString());
            // The warning appears only for the classic program ID, only while not suppressed, and
            // only when a third-party process is detected.
            if (legacyDvsProgId == Programs.ID.FreeYTVDownloaderClassic && !dont_show_tcf && ProcUtils.Is3rdPartyRunning())
            {
                // The splash is closed and the window restored before the modal dialog opens.
                CloseSplash();
                RestoreIfMinimized();

                CheckedMessageBox e_m_b = new CheckedMessageBox(this);
                // The message box writes the checkbox state back through the ref argument, and
                // that value is then persisted, so ticking it suppresses the warning on later
                // runs.
                e_m_b.Show((string)GetWarningText(), ((string)GetThirdPartyAccountNoteText()).Replace(Strings.GetString(13614), Strings.GetString(13622)),
                             (string)GetDontAskAgainText(), ref dont_show_tcf, CheckedMessageBox.BtnsMode.SingleBtn);

                GetProvider().set(PropertyNames.DontShow3rdPartyWarning.ToString(), dont_show_tcf);
            }

            int width = 0;
            // Height starts at the current form height and width at 0, so ParseSizeString updates
            // them from the stored size string.
            int height = Height;
            try
            {
                FormattingFunctions.ParseSizeString(GetProvider().getString(Defs.PN.FormSize.ToString()), ref width, ref height);
                // The form is resized and re-centred vertically only when the stored height
                // differs. For example, a 600 high form in a 1040 high working area gets Top (1040
                // - 600) / 2 = 220.
                if (height != Height)
                {
                    Height = height;
                    Location = new Point(this.Left, (Screen.GetWorkingArea(Location).Height - height) / 2);
                }
                ((IPropsSaveToHelper)GetProvider()).addStorableValue(PropertyNames.HistoryFormLocation.ToString(),
                    string.Format(Strings.GetString(13628), this.Left + 50, this.Top + 120));
            }
            catch
            {
            }

            popularMenu.Checked = GetProvider().getBool(PropertyNames.ShowPopularMenu.ToString());
        }

        // ----------------------------------------------------------
        private void HandleHelpRequested(object sender, HelpEventArgs e)
        {
            OnHelpRequested();
        }

        private void UpdateGui()
        {
            bool bDailymotion = Programs.GetProgramID(Id) == Programs.ID.FreeDailymotionDownload;
            bool bNicoVideo = Programs.GetProgramID(Id) == Programs.ID.FreeNicoVideoDownload;
            bool bInstagram = Programs.GetProgramID(Id) == Programs.ID.FreeInstagramDownload;
            bool bCoub21 = Programs.GetProgramID(Id) == Programs.ID.FreeCoubDownload;
            // bOther is true only when the ID is none of the four named programs.
            bool bOther = !bDailymotion && !bNicoVideo && !bInstagram && !bCoub21;

            // Each program fills the hint with its own config value, tested in the order
            // Dailymotion, NicoVideo, Instagram, Coub, with SecondaryConfigValue as the fallback.
            copyLinkHintLabel.Text = string.Format((string)GetCopyLinkPasteHereText(), bDailymotion ? PrimaryConfigValue : bNicoVideo ? TertiaryConfigValue : bInstagram ? QuaternaryConfigValue : bCoub21 ? TextValue : SecondaryConfigValue);

            if (bNicoVideo)
                aboutLink.Text = Strings.GetString(13646);

            // Taken together, the about link shows only for Dailymotion and NicoVideo.
            aboutLink.Visible = !bOther && !bInstagram && !bCoub21;
            downloadLinkLabel.Visible = bOther;
            // The about button stays hidden once the program is activated.
            aboutButton.Visible = bOther && !m_bActivated;

            // For Dailymotion, NicoVideo and Instagram, the content panel is shrunk to end 20
            // pixels below the about link.
            if (!bOther && !bCoub21)
                contentPanel.Height = aboutLink.Top + aboutLink.Height + 20;

            if (bInstagram && locMgr.CurrentCulture == Strings.GetString(13680))
                copyLinkHintLabel.Text = copyLinkHintLabel.Text.Replace(Strings.GetString(13694), Strings.GetString(13704));
        }

        // ----------------------------------------------------------
        private void HandleFormShown(object sender, EventArgs e)
        {
            if (Log.IsTraceEnabled)
                Log.Trace(Strings.GetString(13716));

            downloadList.NotifyParentEvent(Dl2View.ParentEvent.Activated);
            appExtender.DoAction(Defs.ACT.OnShown, this, null, null, null);

            // Command-line options and the history interval are applied before the first-run
            // account prompt and the cookie and prerequisite checks. Loading the command-line URL
            // is left until last.
            ApplyCommandLineOptions();
            ApplyHistoryInterval();

            // On the first run after installation, when an account is required, the user is told
            // and the options dialog opens on its Accounts tab.
            if (m_bRunningFirstTimeAfterInstallation && GetProvider().getBool(PropertyNames.NeedAccount.ToString()))
            {
                MessageBox.Show((string)GetLoginNicoVideoAccountText(), (string)GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Accounts);
                LoadSettings(this, null);
            }

            CheckBrowserCookies();
            CheckForPrerequisites();

            if (!string.IsNullOrEmpty(m_sUrlFromTheCommandLine))
            {
                LoadUrlList(m_sUrlFromTheCommandLine, true, false, true, false, false);
            }
        }

        // ----------------------------------------------------------
        private void CheckBrowserCookies()
        {
            bool failure = false;
            
            // Only IE, Firefox and Chrome are checked. Any other default browser never sets
            // failure.
            switch (DefaultBrowser)
            {
                case BrowserType.IEBrowser:
                    if (!IEBrowser.CookiesEnabled)
                    {
                        failure = true;
                    }
                    break;
                case BrowserType.Firefox:
                    if (!FirefoxBrowser.CookiesEnabled)
                    {
                        failure = true;
                    }
                    break;
                case BrowserType.Chrome:
                    if (!ChromeBrowser.CookiesEnabled)
                    {
                        failure = true;
                    }
                    break;
                default:
                    break;
            }

            // A disabled-cookies result is only logged and does not stop startup.
            if (failure)
            {
                Log.Warning(string.Format("Using the {0} browser. Cookies are not enabled", DefaultBrowser));
            }
        }

        // ----------------------------------------------------------
        private void HandleSizeChanged(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
            {
                int width;
                // Only the remainder is kept, so Left 2100 on a 1920-wide primary screen stores
                // 180. A negative Left gives a negative remainder.
                Math.DivRem(Left, Screen.PrimaryScreen.Bounds.Width, out width);
                MaximizedModeLeft = width;
            }

            // The startup control is given the download list's position offset by the form's
            // location, and this happens even when minimized.
            startupControl.UpdateGlobalControlsLocation(Location.X + downloadList.Left, Location.Y + downloadList.Top);
        }

        // ----------------------------------------------------------
        private void HandleActivated(object sender, EventArgs e)
        {
            downloadList.NotifyParentEvent(Dl2View.ParentEvent.Activated);
            // The first activation after IsInitialized is set clears it.
            if (IsInitialized)
                IsInitialized = false;
        }

        // ----------------------------------------------------------
        private void LayoutControls2()
        {
            // The content panel is centred vertically over the download list. With list Top 30,
            // Height 400 and panel Height 100, its Top becomes 30 + 150 = 180.
            contentPanel.Top = downloadList.Top + (downloadList.Height - contentPanel.Height) / 2;
            startupControl.Top = (downloadList.Height - startupControl.Height) / 2;
            startupControl.Left = (downloadList.Width - startupControl.Width) / 2;

            // When the bottom panel shows without the progress bar, the startup control is pushed
            // down by the panel's height.
            if (bottomPanel.Visible && !progressBar.Visible)
                startupControl.Top += bottomPanel.Height;

            startupControl.UpdateGlobalControlsLocation(Location.X + downloadList.Left, Location.Y + downloadList.Top);
        }

        // ----------------------------------------------------------
        private void HandleResize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
            {
                // While not minimized, the list fills from its top down to the header label.
                downloadList.Height = headerLabel.Top - downloadList.Top;

                if (webBanner != null && webBanner.Visible)
                {
                    // A visible banner sits directly above the header and takes its height from
                    // the list. Both panels move up by half of that height.
                    webBanner.Location = new Point(0, headerLabel.Top - webBanner.Height);
                    downloadList.Height -= webBanner.Height;
                    contentPanel.Top -= webBanner.Height / 2;
                    startupControl.Top -= webBanner.Height / 2;
                }
            }

            // Layout reruns on every resize, including while the window is minimized.
            LayoutControls2();
        }
    }
}
