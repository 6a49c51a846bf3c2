using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.SubscriptionMgr2.SubscriptionControllers;
using Microsoft.Win32;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The base form of the program's main window: it keeps the program's properties (propman),
    /// its settings (GetProvider, saved in the data folder), the log, the language and the licence
    /// state, and runs the start-up steps that the main window overrides.
    /// </summary>
    public partial class DvsMain : LocalizableForm
    {
        public static ILogWriter Log = Logger.GetLogger("Main");

        /// <summary>The propman name of the program's title.</summary>
        public static readonly Defs.PN App_Title_PN = Defs.PN.AppTitle;

        protected IPropMan propman;
        protected LanguageManager locMgr;
        protected string Id;
        protected Programs.ID legacyDvsProgId;
        protected string appAsmName;
        protected string appRegKey;
        protected string appRoamingPath;
        protected string defaultOutputFolder;
        /// <summary>The licence state. Only a confirmed activation sets it; nothing here does.</summary>
        protected bool m_bActivated;
        protected bool m_bRunningFirstTimeAfterInstallation;
        protected bool m_bShowOfferScreen;
        protected bool bAuthRequired;
        protected object setSystemProxyLocker = new object();
        /// <summary>Set when the proxy settings changed, so failed items are tried again.</summary>
        protected bool m_bProxyIsChanged;
        protected bool bRememberPasswd;
        protected UIProgressState progressState;
        protected ThemeLoader themeLoader;

        /// <summary>The propman name of the flag that enables tag editing.</summary>
        protected static readonly string App_TagsEditingEnabled_EN = global::StringTable.StringTable.GetHiddenString(1806) + Defs.PN.TagsEditingEnabled.ToString();

        /// <summary>Raised when the system's look changes; the argument tells whether the window is minimized.</summary>
        protected event Action<bool> SystemThemeChangedEvent;
        protected ManualResetEvent appExitRequestedEvent = new ManualResetEvent(false);

        /// <summary>The main window; static code reaches the settings through it.</summary>
        protected static object this_;

        protected UpdateChecker updateChecker;

        private PropsProvider provider;
        private Splash splash;

        public DvsMain()
        {
            appAsmName = Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().GetName().Name : "FreeAllDownload";
            propman = new PropMan(AppDomain.CurrentDomain.BaseDirectory);
            Id = propman.ContainsKey(Defs.PN.AppId.ToString()) ? propman[Defs.PN.AppId.ToString()] : appAsmName;
            legacyDvsProgId = Programs.GetProgramID(Id);
            appRegKey = Programs.GetRegKey(legacyDvsProgId);
            appRoamingPath = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Id) + Path.DirectorySeparatorChar;
            themeLoader = new ThemeLoader(this);
            locMgr = new LanguageManager();
            locMgr.Add(this);
            this_ = this;
            FormClosing += OnFormClosing;
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
        }

        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (SystemThemeChangedEvent != null && IsHandleCreated)
            {
                BeginInvoke(SystemThemeChangedEvent, WindowState == FormWindowState.Minimized);
            }
        }

        /// <summary>
        /// Prepares the data folder and the settings, loads the presets and runs the start-up
        /// checks. It runs once, before the window is first shown.
        /// </summary>
        public virtual void Init(bool configurationRequired, bool needToCreateDirs = true)
        {
            if (needToCreateDirs)
            {
                Directory.CreateDirectory(appRoamingPath);
            }
            m_bRunningFirstTimeAfterInstallation = !File.Exists(SettingsFilePath);
            GetProvider();
            Version version = (Assembly.GetEntryAssembly() ?? typeof(DvsMain).Assembly).GetName().Version;
            updateChecker = new UpdateChecker(Log, Id, version);
            updateChecker.Completed += OnUpdateCheckerComplete;
            LoadPresets();
            CheckForPrerequisites();
            doStartupCheck();
        }

        private bool initDone;

        /// <summary>The first time the window is to be shown, Init runs before it appears.</summary>
        protected override void SetVisibleCore(bool value)
        {
            if (value && !initDone)
            {
                initDone = true;
                Init(true);
                // The window is shown in the current language: SetCulture builds the texts and menus its code makes.
                LocalizeForm(locMgr);
            }
            base.SetVisibleCore(value);
        }

        private string SettingsFilePath
        {
            get { return Path.Combine(appRoamingPath, "settings.xml"); }
        }

        public PropsProvider GetProvider()
        {
            if (provider == null)
            {
                provider = new PropsProvider(new SettingsFile(SettingsFilePath));
            }
            return provider;
        }

        protected IPropsSaveToHelper GetPropsSaver()
        {
            return GetProvider();
        }

        protected virtual void InitProperties()
        {
            GetProvider().set(Defs.PN.AppTitle.ToString(), propman[Defs.PN.AppTitle.ToString()]);
            GetProvider().set(Defs.PN.IsActivated.ToString(), m_bActivated);
        }

        protected virtual bool LoadPresets()
        {
            return true;
        }

        protected virtual bool CheckForPrerequisites()
        {
            return true;
        }

        protected virtual void doStartupCheck()
        {
        }

        /// <summary>Writes the settings back to the data folder.</summary>
        protected virtual void WriteProviderValues()
        {
            GetProvider().Save();
        }

        protected virtual void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }
            appExitRequestedEvent.Set();
            WriteProviderValues();
        }

        protected virtual string GetLocalizedString(string id)
        {
            return id;
        }

        protected virtual void StartWaitForSomeActions()
        {
        }

        protected virtual void FinishWaitForSomeActions()
        {
        }

        protected virtual void UpdateProxySettings()
        {
        }

        public delegate bool AskAboutProxyLoginDelegate(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer);

        /// <summary>Asks the user for the proxy's login; false when none was given.</summary>
        protected virtual bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
        {
            return false;
        }

        /// <summary>The end of an update check that was asked to report.</summary>
        protected virtual void OnUpdateCheckerComplete(UpdateCheckResult result, string sNewVersion)
        {
        }

        /// <summary>Shows an ad in the banner after the delay; the program keeps its banner hidden.</summary>
        protected virtual void showBanner(Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs = 100)
        {
        }

        protected virtual WebProxy GetWebProxy()
        {
            return null;
        }

        public void SetSplash(Splash splash)
        {
            this.splash = splash;
        }

        public void CloseSplash()
        {
            if (splash != null)
            {
                splash.Close();
                splash = null;
            }
        }

        public string getAppTitleWithVersion()
        {
            return propman[Defs.PN.AppTitle.ToString()] + " " + getAppVersion();
        }

        public string getAppTitleWithShortVersion()
        {
            Version version = Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().GetName().Version : new Version(1, 0);
            return propman[Defs.PN.AppTitle.ToString()] + " " + version.Major + "." + version.Minor;
        }

        private static string getAppVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(DvsMain).Assembly;
            return assembly.GetName().Version.ToString();
        }

        /// <summary>The name of the presets file that ships beside the program.</summary>
        protected string GetProfileXmlFileName()
        {
            return appAsmName + "Presets.xml";
        }

        protected string GetMessageCaption()
        {
            return propman[Defs.PN.AppTitle.ToString()];
        }

        /// <summary>The text for id in the program's language, else the id itself.</summary>
        protected string lt(string id)
        {
            string text = GetLocalizedString(id);
            return string.IsNullOrEmpty(text) ? id : text;
        }

        protected string ModifiLocale(string text)
        {
            return lt(text);
        }

        protected string GetLocalizedDollarString()
        {
            return "$";
        }

        protected string GetInternalLanguageCode(string culture)
        {
            return string.IsNullOrEmpty(culture) ? "en" : new System.Globalization.CultureInfo(culture).TwoLetterISOLanguageName;
        }

        protected Graphics GetGraphics()
        {
            return CreateGraphics();
        }

        protected void ForceInvalidate(Control control)
        {
            control.Invalidate(true);
            control.Update();
        }

        /// <summary>The main window's look that its child windows take over.</summary>
        protected object GetFormSetting(Form form)
        {
            return form.Font;
        }

        protected void CopyFormSetting(Form form, object setting)
        {
            form.Font = (Font)setting;
            form.Icon = Icon;
        }

        protected void changeProgressState(UIProgressState state)
        {
            progressState = state;
        }

        protected void PlayFinishSound(Functions.FinishSound sound)
        {
            if (GetProvider().get(Defs.PN.EnableSounds.ToString(), true))
            {
                Functions.PlayFinishSound(sound);
            }
        }

        protected void stopActivityTimer(System.Windows.Forms.Timer timer, bool restart)
        {
            timer.Stop();
            if (restart)
            {
                timer.Start();
            }
        }

        /// <summary>Keeps the settings as they are now.</summary>
        protected void postApplicationEvent()
        {
            GetProvider().Save();
        }

        /// <summary>Makes the options take effect again after the list changed.</summary>
        protected void refreshOptions()
        {
            UpdateProxySettings();
        }

        protected void OnHelpRequested()
        {
            NetUtils.OpenUrlInBrowser(DvsUrls.CompanyRootUrl);
        }

        /// <summary>Looks for a new version when the options ask for it at the start.</summary>
        protected void doStartupCheckForUpdates(bool bAsync)
        {
            if (GetProvider().getInt(Defs.PN.CheckForUpdatesIndex.ToString()) == 0)
            {
                updateChecker.checkForUpdate(false, bAsync);
            }
        }

        /// <summary>Shows one of the ads service's banners after the delay, when the service gives one.</summary>
        protected void getBannerParamsAndShowBannerInThread(int delayInMs)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                Utils.AdsHelper.CommonAdsUrl link = Utils.AdsHelper.getRandomBannerLink();
                if (link != null && IsHandleCreated)
                {
                    BeginInvoke(new Action(() => showBanner(link, delayInMs)));
                }
            });
        }

        /// <summary>Usage reports: written to the log; the statistics service is the program's StatMgr.</summary>
        protected void sendDvsAnalyticsEvent(List<string> fields)
        {
            Log.Debug("Analytics event: " + string.Join("/", fields));
        }

        protected void sendUserInteractionReport(DliItem item, uint error, string message)
        {
            Log.Debug("User interaction: " + item.Url + " error " + error + " " + message);
        }

        protected void sendItemConvertResult(DliItem item, uint error, string message)
        {
            Log.Debug("Conversion result: " + item.Url + " error " + error + " " + message);
        }

        /// <summary>Offers the premium membership; a purchase opens the store page.</summary>
        protected void LaunchPremiumMembershipOffer()
        {
            int choice = dlforms.showPremiumOfferForm((uint)Handle.ToInt64(), LocaleUtils.csharpLangToQtLang(locMgr.CurrentCulture));
            if (choice == 4)
            {
                NetUtils.OpenStoreUrl();
            }
        }

        protected SubscriptionController getSSManager()
        {
            return new SubscriptionController(Log);
        }

        /// <summary>
        /// Reads the licence state. Only the activation server can grant one, and its answer is
        /// never stored here, so the program stays not activated.
        /// </summary>
        protected void ReadSubscriptionInfo()
        {
            GetProvider().set(Defs.PN.IsActivated.ToString(), m_bActivated);
        }

        private static readonly Defs.PN[] ProxyKeys =
        {
            Defs.PN.ProxyAddress, Defs.PN.ProxyPort, Defs.PN.ProxyUserName, Defs.PN.ProxyPassword
        };

        /// <summary>Shares the proxy settings with the maker's other programs.</summary>
        protected void WriteProxySettingsToRegistry()
        {
            string key = Programs.GetRegKey(Programs.ID.FreeStudio);
            Regedit.WriteValue(false, key, Defs.CommonPN.UseProxy.ToString(), GetProvider().getInt(Defs.CommonPN.UseProxy.ToString()));
            foreach (Defs.PN name in ProxyKeys)
            {
                Regedit.WriteValue(false, key, name.ToString(), GetProvider().getString(name.ToString()));
            }
        }

        protected void ReadProxySettingsFromRegistry()
        {
            string key = Programs.GetRegKey(Programs.ID.FreeStudio);
            GetProvider().set(Defs.CommonPN.UseProxy.ToString(), Regedit.ReadInt(false, key, Defs.CommonPN.UseProxy.ToString(), GetProvider().getInt(Defs.CommonPN.UseProxy.ToString())));
            foreach (Defs.PN name in ProxyKeys)
            {
                GetProvider().set(name.ToString(), Regedit.ReadString(false, key, name.ToString(), GetProvider().getString(name.ToString())));
            }
            // The system's proxy for a web address (under Mono: http_proxy); none when that
            // address bypasses it. The address is only asked about, never opened.
            Uri web = new Uri("http://www.example.com/");
            IWebProxy system = WebRequest.GetSystemWebProxy();
            Uri proxy = system.IsBypassed(web) ? null : system.GetProxy(web);
            GetProvider().set(Defs.PN.SystemProxyAddress.ToString(), proxy != null ? proxy.Host : "");
            GetProvider().set(Defs.PN.SystemProxyPort.ToString(), proxy != null ? proxy.Port.ToString() : "");
        }

        /// <summary>
        /// True when the proxy can be used: none is set, it needs no login, or the user gave one
        /// (asked only when bAsk is set).
        /// </summary>
        protected bool CheckProxy(bool bAsk)
        {
            if ((NetUtils.ProxyConfiguration)GetProvider().getInt(Defs.CommonPN.UseProxy.ToString()) == NetUtils.ProxyConfiguration.NoProxy)
            {
                bAuthRequired = false;
                return true;
            }
            if (!bAuthRequired)
            {
                return true;
            }
            if (!bAsk)
            {
                return false;
            }
            string user = GetProvider().getString(Defs.PN.ProxyUserName.ToString());
            string passwd = ecdc.make(GetProvider().getString(Defs.PN.ProxyPassword.ToString()), Defs.PN.ProxyPassword.ToString(), false) ?? "";
            if (!AskAboutProxyLogin(ref bRememberPasswd, ref user, ref passwd, GetProvider().getString(Defs.PN.ProxyAddress.ToString())))
            {
                return false;
            }
            GetProvider().set(Defs.PN.ProxyUserName.ToString(), user);
            GetProvider().set(Defs.PN.ProxyPassword.ToString(), ecdc.make(passwd, Defs.PN.ProxyPassword.ToString(), true));
            bAuthRequired = false;
            m_bProxyIsChanged = true;
            return true;
        }

        public string getOutputFolder()
        {
            return GetProvider().getString(Defs.PN.OutputFolder.ToString());
        }
    }
}
