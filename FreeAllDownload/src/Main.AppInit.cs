/*
 * Runs the main form's start-up sequence: it reads settings from the property provider and the
 * registry, creates logs and statistics, and then builds the download queue store and the language
 * menu. It also sets up the ads callback. When ads parameters arrive, possibly on another thread,
 * the callback is run on the UI thread and decides whether the startup panel replaces the content
 * panel. InitProperties fills in default property values, including the output folder chosen by
 * SetDefaultOutputFolder.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;

using DownloadCore;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region main logic

        public override void Init(bool configurationRequired, bool needToCreateDirs = true)
        {
            base.Init(configurationRequired, true);
            InitCpuCounter();

            // The transcoder check flag is off while InitExtender runs and is set back on
            // afterwards, even if InitExtender throws, because the exception is only logged.
            GetProvider().set(Defs.PN.CheckTranscoderAvailability.ToString(), false);
            SystemThemeChangedEvent += ApplyWindowState;
            AdsHelper.AdsParamsRecieved = OnAdsParamsReceived;
            SetAdsLogger(Log);
            AdsHelper.SendWebBrowserErrorLog = ReportAdsShowError;
            try
            {
                InitExtender();
            }
            catch (Exception ex)
            {
                Log.Debug("Init.CheckTranscoderAvailability(): " + ex.ToString());
            }
            GetProvider().set(Defs.PN.CheckTranscoderAvailability.ToString(), true);

            Icon = Properties.Resources.main_icon;
            trayIcon.Icon = Properties.Resources.main_icon;
            trayIcon.Text = getAppTitleWithVersion();
            // The tray icon's visibility and MinimizeToTray both come from the same
            // MinimizeToSystemTray property.
            trayIcon.Visible = GetProvider().getBool(PropertyNames.MinimizeToSystemTray.ToString());

            StartupTitle = propman.GetObject("GraphicsCaptionNothingToConvert") as string;
            AppVersionTag = propman.GetObject("GraphicsCaptionFormComplete") as string;

            // A missing registry value defaults to 1, so DM playlist parsing is on unless the
            // value is stored as 0.
            bool bRegParseDMPlaylists = Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio), PropertyNames.ParseDMPlaylists.ToString(), 1) != 0;
            GetProvider().set(PropertyNames.ParseDMPlaylists.ToString(), bRegParseDMPlaylists);

            MinimizeToTray = GetProvider().getBool(PropertyNames.MinimizeToSystemTray.ToString());
            SetPrimaryFlag(proxyConfig, true);
            SetSecondaryFlag(proxyConfig, true);
            InitializeComponents();
            InitializeBanner();

            // StatisticsEnabled and ExtendedStatistics keep their current values when the keys are absent. Either way
            // they are then written back, so both keys always exist after Init.
            if (GetProvider().containsKey(PropertyNames.CollectStatistics.ToString()))
            {
                StatisticsEnabled = GetProvider().getBool(PropertyNames.CollectStatistics.ToString());
            }
            if (GetProvider().containsKey(PropertyNames.CollectStatisticsExtMethod.ToString()))
            {
                ExtendedStatistics = GetProvider().getBool(PropertyNames.CollectStatisticsExtMethod.ToString());
            }
            GetProvider().set(PropertyNames.CollectStatistics.ToString(), StatisticsEnabled);
            GetProvider().set(PropertyNames.CollectStatisticsExtMethod.ToString(), ExtendedStatistics);

            // The log level defaults to 5 when the registry has no value.
            int logLevel = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Defs.PN.Logger.ToString(), Defs.PN.LogLevel.ToString(), 5);
            GetProvider().set(Defs.PN.LogLevel.ToString(), logLevel);

            // A stored value of 2 or more is kept as it is; anything lower, including absent, is
            // derived from the log level just stored. For example, LogLevel 5 gives 1 and LogLevel
            // 0 gives 0.
            if (GetProvider().get<int>(PropertyNames.EnableExtraDebugLogs.ToString(), 0) < 2)
            {
                GetProvider().set(PropertyNames.EnableExtraDebugLogs.ToString(), GetProvider().getInt(Defs.PN.LogLevel.ToString()) > 0 ? 1 : 0);
            }

            // Both log files sit in the app-data logs folder, and their names start with the
            // program Id.
            s_sExtraDebugFileName = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Programs.LogsSubDirName), Id.ToString() + StringTable.Get(832));
            s_sTestLogFileName = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Programs.LogsSubDirName), Id.ToString() + StringTable.Get(868));

            if (GetProvider().get<int>(PropertyNames.EnableExtraDebugLogs.ToString(), 0) > 0)
            {
                try
                {
                    // Deleting the old extra debug log means each run starts that log afresh.
                    if (File.Exists(s_sExtraDebugFileName))
                    {
                        File.Delete(s_sExtraDebugFileName);
                    }
                    WriteExtraDebugLog("app started", 1);
                }
                catch
                {
                    //gotta be careful 'cause the app just started and seems like it might not have the rights to delete the file etc
                }
            }

            if (GetProvider().get<int>(PropertyNames.EnableTestLogs.ToString(), 0) > 0)
            {
                try
                {
                    // Unlike the extra debug log, an existing test log is kept, and the initial
                    // entry is written only when the file is new.
                    if (!File.Exists(s_sTestLogFileName))
                    {
                        WriteTestLog(StringTable.Get(1136));
                    }
                }
                catch
                {
                }
            }

            // The stat manager is created only when StatisticsEnabled came out true above.
            if (StatisticsEnabled)
            {
                InitializeStatManager();
            }

            // The queue store is built from the download list's item collection and the roaming
            // path.
            connectionInfo = new DownloadQueueStore(downloadList.Items, appRoamingPath);

            BuildLanguageMenu();
        }

        /// <summary>
        /// load anti-pop-up ads or vpn offer
        /// </summary>
        private void OnAdsParamsReceived()
        {
            // Ads parameters may arrive on a worker thread, so the method re-runs itself on the UI
            // thread before touching any controls.
            if(InvokeRequired)
            {
                Invoke(new VoidDelegate(OnAdsParamsReceived));
                return;
            }

            // On an ads error nothing below runs, so the timer, blacklist and startup panel keep
            // their current state.
            if (AdsHelper.LastError != null)
            {
                Log.Debug(StringTable.Get(1374) + AdsHelper.LastError.Message);
                return;
            }

            // The rotation period is in seconds and the timer needs milliseconds, so a period of
            // 30 gives 30000.
            hideTimer.Interval = AdsHelper.rotationPeriodInSec * 1000;
            webBanner.AddRangeToBlackList(AdsHelper.blackListPatterns);

            // The startup panel is never shown for these three program IDs.
            bool bShowStartup = Programs.GetProgramID(Id) != Programs.ID.FreeDailymotionDownload
                && Programs.GetProgramID(Id) != Programs.ID.FreeNicoVideoDownload
                && Programs.GetProgramID(Id) != Programs.ID.FreeInstagramDownload;

            StartupControl.ViewMode eSavedMode = (StartupControl.ViewMode)GetProvider().getInt(PropertyNames.StartViewMode.ToString());

            if (AdsHelper.vpnOfferVisible)
            {
                // A saved mode of 0 selects the overlay layout, and any other value selects the
                // bottom layout.
                startupControl.Mode = (int)eSavedMode == 0 ? StartupControl.ViewMode.FreeAndPremiumOverlay : StartupControl.ViewMode.FreeAndPremiumBottom;
            }
            else
            {
                startupControl.Mode = StartupControl.ViewMode.OnlyPremium;
            }

            // OnlyPremium is never saved, so the user's saved layout survives runs where the offer
            // is hidden.
            if (startupControl.Mode != StartupControl.ViewMode.OnlyPremium)
            {
                GetProvider().set(PropertyNames.StartViewMode.ToString(), (int)startupControl.Mode);
            }

            // The startup panel is shown only when the queue is empty, the form is visible, this
            // is not the first run after install, the program is not activated, and the program ID
            // allows it.
            startupControl.Visible = (downloadList.Items.Count == 0) && IsControlVisible(this) && !m_bRunningFirstTimeAfterInstallation && !m_bActivated && bShowStartup;

            if (startupControl.Visible)
            {
                // The content panel is hidden only here; when the startup panel stays hidden, this
                // method leaves the content panel as it is.
                contentPanel.Visible = false;
            }
        }

        protected override void InitProperties()
        {
            Log.Debug(StringTable.Get(1462));
            base.InitProperties();

            // CreateITunesPlaylist defaults to true for the two iPod/iPhone converter IDs, and
            // only when no value is stored yet.
            if (!GetProvider().containsKey(Defs.PN.CreateITunesPlaylist.ToString()))
            {
                if (Id == Programs.ID.FreeYouTubeToiPodConverter.ToString() || Id == Programs.ID.FreeYouTubeToiPhoneConverter.ToString())
                {
                    GetProvider().set(Defs.PN.CreateITunesPlaylist.ToString(), true);
                }
            }

            // The default folder is computed, and created if missing, on every start, even when an
            // output folder is already stored.
            SetDefaultOutputFolder(Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToMP3ConverterClassic);

            // A stored but empty output folder is replaced by the default, the same as a missing
            // one.
            if (!GetProvider().containsKey(Defs.PN.OutputFolder.ToString()) || string.IsNullOrEmpty(GetProvider().getString(Defs.PN.OutputFolder.ToString())))
            {
                GetProvider().set(Defs.PN.OutputFolder.ToString(), defaultOutputFolder);
            }

            Log.Debug(StringTable.Get(1502));
        }

        private void SetDefaultOutputFolder(bool isAudio)
        {
            // For this legacy ID the Pictures folder is used whatever isAudio says.
            if (legacyDvsProgId == Programs.ID.FreeInstagramDownload)
                defaultOutputFolder = FileUtils.GetMyPicturesFolderPath();
            else
                defaultOutputFolder = isAudio ? FileUtils.GetMyMusicFolderPath() : FileUtils.GetMyVideoFolderPath();

            if (Directory.Exists(defaultOutputFolder))
                return;

            try
            {
                Directory.CreateDirectory(defaultOutputFolder);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("Successfully created directory " + defaultOutputFolder);
                }
            }
            catch
            {
                // Falls back to the Documents path when the default folder could not be created.
                defaultOutputFolder = (string)GetSpecialFolderPath(Environment.SpecialFolder.Personal);
                Log.Debug("Changed outfolder to MyDocuments");
            }
        }

        private void BuildLanguageMenu()
        {
            Log.Trace(StringTable.Get(1728));

            IList<string> availableLanguages;

            // Language names are added in index order, so item i gets the i-th language code as
            // its Tag. This relies on the drop-down being empty before the loop.
            availableLanguages = new List<string>((LocalizationManager.GetAvailableLanguages(null)));

            int i = 0;
            while (i < availableLanguages.Count)
            {
                languageMenuItem.DropDownItems.Add(LocaleUtils.GetLanguageNameNoCountry(availableLanguages[i]));
                languageMenuItem.DropDownItems[i].Click += new EventHandler(OnLanguageMenuClick);
                languageMenuItem.DropDownItems[i].Tag = availableLanguages[i];
                i++;
            }

            string cur_lang = Thread.CurrentThread.CurrentUICulture.Name;
            int count = 0;
            int j = 0;

            while (j < languageMenuItem.DropDownItems.Count)
            {
                // The match needs the culture name to equal the Tag exactly; when nothing matches,
                // count stays 0 and the first language is checked.
                if (languageMenuItem.DropDownItems[j].Tag as string == cur_lang)
                {
                    count = j;
                    break;
                }
                j++;
            }

            (languageMenuItem.DropDownItems[count] as ToolStripMenuItem).Checked = true;
        }

        #endregion
    }
}
