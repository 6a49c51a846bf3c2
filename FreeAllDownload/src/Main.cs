/*
 * Holds the state of the application's main window, a Windows Forms form derived from DvsMain:
 * tuning defaults for connection counts and playlist size, paths of XML files in the common
 * application-data folder, references to helper objects and dialogs, and the many menu items,
 * buttons, timers and grid columns of the window. Static fields are shared by every instance and
 * are set up once, when the type is first used, so the file paths are fixed from then on unless
 * reassigned. The constructor creates the lock objects, wait events, item lists and settings store
 * before InitializeComponent builds the controls. Only after that does it subscribe the auto-save
 * timer's Tick handler.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.SlibPinv;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

using Comparers;
using DownloadCore;

namespace FreeAllDownload
{
    using AlnoZa.AppFxApi;

    public partial class Main : DvsMain
    {
        /// <summary>
        /// 24 h × 60 min × 60 s × 1000 ms = 86,400,000. The L suffix makes it a long, so multiples
        /// of it stay in long arithmetic instead of overflowing int once they pass 2,147,483,647,
        /// which takes only about 25 days.
        /// </summary>
        private const long DayInMilliseconds = 86400000L;
        private const int RetryStep = 1;
        /// <summary>
        /// 3 h × 3600 s × 1000 ms = 10,800,000. Unlike DayInMilliseconds it is declared int, which
        /// still fits well under the int limit.
        /// </summary>
        private const int ThreeHoursInMilliseconds = 10800000;
        private const int DurationThreshold = 1200;

        /// <summary>
        /// These defaults are public static and neither const nor readonly. Any code may overwrite
        /// them at runtime, and every later reader, in every Main instance, then sees the new
        /// value.
        /// </summary>
        public static int DEFAULT_NR_OF_CONNECTIONS = 1;
        public static int DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION = 4;
        /// <summary>
        /// Equal to DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION, so with the values as set the
        /// default already sits at the cap: 4 of 4.
        /// </summary>
        public static int MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION = 4;
        public static int DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST = 50;
        public static int NR_OF_CONNECTIONS_IF_AVG_RUNNING = 4;
        public static int DEFAULT_MAX_TITLE_SIZE = 60;
        public static int DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY = 1;

        /// <summary>
        /// Kept as display text with a comma as decimal separator. Nothing here parses it, so it
        /// stays the same string regardless of culture.
        /// </summary>
        public static string SUBSCRIPTION_PRICE = "9,95$";
        /// <summary>
        /// In .NET custom date formats '/' stands for the current culture's date separator, so text
        /// produced with this pattern may show '.' or '-' instead of a slash.
        /// </summary>
        public static string DEFAULT_DATE_FORMAT = "yyyy/MM/dd";

        /// <summary>
        /// Computed once by the static initializer. Path.Combine adds a directory separator only
        /// when the folder string doesn't already end with one. Because the field is public static
        /// and not readonly, other code can redirect it before the list is read or written.
        /// </summary>
        public static string DownloadListFileName = Path.Combine(Constant.GetCommonAppDataFolder(), "DownloadList.xml");
        /// <summary>
        /// Readonly, so unlike DownloadListFileName this path can't change after type
        /// initialisation. It names DliInfo.xml in the same folder as the download list.
        /// </summary>
        private static readonly string NumberedLabelFormat = Path.Combine(Constant.GetCommonAppDataFolder(), "DliInfo.xml");
        /// <summary>
        /// Both statics start at their defaults, null and the enum's zero value, until something
        /// assigns them.
        /// </summary>
        private static string PublicKey;
        private static BrowserType DefaultBrowser;

        private MediaConverter converter;

        private VideoDownloadHelper downloadHelper;
        private VideoDownloadHelper detectHelper;

        private PlaylistParser playlistParser;

        private IMediaTagsWriter mediaTagsWriter;
        private IAppExtender appExtender;

        private PlaylistForm playlistForm;
        private AVGDialogForm avgDialog;
        private OptionsForm optionsForm;
        private TagsFormAdvanced tagsForm;
        private GettingTagsForm tagsForm2;
        private PleaseWaitForm pleaseWaitForm;
        private ConfigurePopularListForm popularListForm;

        /// <summary>
        /// Created in the constructor before InitializeComponent, so it is non-null from
        /// construction onward unless it is reassigned.
        /// </summary>
        private Main.SettingsStore currentState;
        private Thread workerThread;

        private WebProxy webProxy;

        private int connectionCount;
        private int maxConnections;
        private int slotsForConversion;
        private int defaultSlotCount;
        private int defaultConnections;

        private string StartupTitle;
        private string AppVersionTag;

        private DownloadQueue downloadQueue;

        private bool bannerShown;
        private bool actionsPending;

        /// <summary>
        /// Allocated in the constructor as a bare object, the usual shape of a private lock target.
        /// </summary>
        private object syncLock2;
        /// <summary>
        /// Like cachedState and cachedResult, these start as plain new object() placeholders from
        /// the constructor rather than null.
        /// </summary>
        private object cachedItems;
        private object cachedResult;

        /// <summary>
        /// Both ManualResetEvents start unsignalled, so WaitOne on either blocks until Set is
        /// called. Once set, an event stays signalled and releases every waiter until Reset.
        /// </summary>
        private ManualResetEvent stopEvent;
        private ManualResetEvent resumeEvent;

        /// <summary>
        /// An IntPtr field holds IntPtr.Zero until it is assigned.
        /// </summary>
        private IntPtr nextClipboardViewer;

        private bool presetRecoveryTried;
        private bool MinimizeToTray;

        private PresetCollection presetCollection;
        private PresetCollection presetCollection2;

        private DownloadQueueStore connectionInfo;

        private HistoryForm historyForm;

        /// <summary>
        /// Both lists are created empty in the constructor, so callers can enumerate them or Add to
        /// them without a null check.
        /// </summary>
        private IList<DliItem> pendingItems;
        private IList<DliItem> collectedItems;

        private StreamComparer proxyConfig;

        /// <summary>
        /// One Random per form, seeded from the clock at creation. Reusing it avoids the repeated
        /// sequences that several Random instances created in quick succession can produce on .NET
        /// Framework.
        /// </summary>
        private Random random = new Random();

        private ToolStripMenuItem presetsMenu;
        private ToolStripMenuItem helpMenuItem;

        private M3U m3uPlaylist;

        private int completedDownloadCount;
        private int dialogHeight;

        public static string s_sExtraDebugFileName;
        public static string s_sTestLogFileName;

        public static int MaximizedModeMaxWidth = 900;

        public static int MaximizedModeLeft = 80;

        /// <summary>
        /// Both branches of the pointer-size test add 0, so the value is 300 in 32-bit and 64-bit
        /// processes alike.
        /// </summary>
        public static int DefaultHeight = 300 + (AlnoZa.VideoUtils.IntPtrConversion.PtrSize > 4 ? 0 : 0);

        /// <summary>
        /// Created empty in the constructor alongside pendingItems2, so neither is null after
        /// construction.
        /// </summary>
        List<DliItem> finishedItems;
        List<DliItem> pendingItems2;

        private object lastSelection;
        private object lastFilter;

        /// <summary>
        /// Static, so a single dictionary keyed by 64-bit unsigned integers is shared by every Main
        /// instance and lives for the whole process.
        /// </summary>
        static private Dictionary<UInt64, int> ItemCounts = new Dictionary<ulong, int>();

        private bool isCultureSet;
        private bool cookiesChanged;

        /// <summary>
        /// Created during field initialisation, before the constructor body runs. A Forms Timer is
        /// disabled by default and raises Tick on the UI thread, so its handler runs only after
        /// some code enables the timer.
        /// </summary>
        private System.Windows.Forms.Timer autoSaveTimer = new System.Windows.Forms.Timer();

        private WebBanner webBanner;
        StartupControl startupControl;

        private DownloadInstallHelper downloadInstallHelper;

        public string m_sUrlFromTheCommandLine;

        private string pendingUrl;

        private bool isTrialExpired;

        private int pollCounter;

        /// <summary>
        /// volatile makes every read of this reference see the latest value any thread has written.
        /// It doesn't make the code guarded by the object atomic.
        /// </summary>
        private volatile object syncLock;

        private bool statisticsEnabled;
        private bool extendedStatistics;

        private StatMgr statManager;

        private string lastArgument;

        private DateTime lastCheckTime;

        private object pendingData;

        /// <summary>
        /// Static int starting at 0, so one count is shared by all instances.
        /// </summary>
        private static int RetryCount;

        /// <summary>
        /// Static and null until assigned, so a single counter would serve all Main instances.
        /// </summary>
        static PerformanceCounter cpuCounter = null;

        private int failCount;

        private string currentPageUrl;

        private object cachedState;

        private static string PrimaryConfigValue;
        private static string SecondaryConfigValue;
        private static string TertiaryConfigValue;
        private static string QuaternaryConfigValue;
        private static string TextValue;
        /// <summary>
        /// Static flag that stays false until set. Like the four config strings and TextValue above
        /// it, it is shared process-wide.
        /// </summary>
        private static bool IsInitialized;

        /// <summary>
        /// Designer container. Components registered with it during InitializeComponent are
        /// disposed together with it.
        /// </summary>
        private IContainer components;
        private DataGridViewTextBoxColumn urlColumn;
        private DataGridViewTextBoxColumn titleColumn;
        private DataGridViewTextBoxColumn sizeColumn;
        private DataGridViewTextBoxColumn statusColumn;
        private DataGridViewTextBoxColumn pathColumn;
        private DataGridViewTextBoxColumn progressColumn;
        private DataGridViewTextBoxColumn dateColumn;
        private ContextMenuStrip listContextMenu;
        private ToolStripMenuItem openFolderMenuItem;
        private ToolStripMenuItem removeSelectedMenuItem;
        private ToolStripMenuItem copyLinkMenuItem2;
        private ToolStripSeparator listSeparatorAfterCopy;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripMenuItem clearListMenuItem;
        private ToolStripMenuItem removeFromListMenuItem;
        private ComboBox presetComboBox;
        private ToolStripMenuItem exportMenuItem;
        private ToolStripSeparator openFolderSeparator;
        private ToolStripMenuItem importMenuItem;
        private Button startButton;
        private ToolStripSeparator optionsSeparator;
        private ToolStripMenuItem optionsMenuItem;
        private ToolStripMenuItem aboutMenuItem;
        private ToolStripSeparator toolsSeparator;
        private ToolStripSeparator fileSeparator;
        private SaveFileDialog saveFileDialog;
        private OpenFileDialog importFileDialog;
        private ToolStripSeparator convertSeparator;
        private ToolStripMenuItem clearMenuItem;
        private ToolStripMenuItem updateMenuItem;
        private ToolStripMenuItem supportMenuItem;
        private ToolStripMenuItem websiteMenuItem;
        private ToolTip hintToolTip;
        private Button stopButton;
        private ToolStripMenuItem pauseMenuItem;
        private ToolStripMenuItem stopMenuItem;
        private ToolStripMenuItem importUrlListMenuItem;
        private ToolStripMenuItem activationMenuItem;
        private ToolStripMenuItem resumeMenuItem;
        private ToolStripMenuItem cancelMenuItem2;
        private ToolStripMenuItem moveUpMenuItem;
        private ToolStripMenuItem moveDownMenuItem;
        private ToolStripMenuItem autoDownloadMenuItem;
        private ToolStripMenuItem openFolderMenuItem2;
        private ToolStripMenuItem playMenuItem;
        private ToolStripMenuItem convertMenuItem;
        private ToolStripSeparator playSeparator;
        private ToolStripMenuItem tagsMenuItem;
        private ToolStripSeparator tagsSeparator;
        private ToolStripMenuItem pauseSelectedMenuItem;
        private ToolStripMenuItem presetsMenuItem;
        private ToolStripMenuItem downloadSubtitlesMenuItem;
        private ToolStripMenuItem editPresetMenuItem;
        private ToolStripMenuItem deletePresetMenuItem;
        private ToolStripMenuItem proxyMenuItem2;
        private ToolStripMenuItem programsMenu;
        private ToolStripMenuItem proxySettingsMenuItem;
        private ToolStripMenuItem accelerationMenuItem;
        private ToolStripMenuItem clearMenuItem2;
        private ToolStripMenuItem disableAccelerationMenuItem;
        private ToolStripSeparator accelerationSeparator;
        private ToolStripSeparator proxySeparator;
        private ToolStripSeparator presetsSeparator;
        private ToolStripMenuItem viewMenuItem;
        private ToolStripMenuItem fullScreenMenuItem;
        private ToolStripMenuItem toolbarMenuItem;
        private Dl2View downloadList;
        private ToolStripMenuItem propertiesMenuItem;
        private MenuStrip mainMenuStrip;
        private ToolStripSeparator viewSeparator;
        private ToolStripMenuItem historyMenuItem;
        private ToolStripSeparator historySeparator;
        private ToolStripSeparator queueSeparator;
        private ToolStripSeparator menuSeparator;
        private ToolStripMenuItem trayMenuItem;
        private ToolStripSeparator exitSeparator;
        private ToolStripMenuItem languageMenuItem;
        private ToolStripSeparator restoreSeparator;
        private ToolStripMenuItem restoreMenuItem;
        private ToolStripSeparator minimizeSeparator;
        private ToolStripMenuItem minimizeMenuItem;
        private LinkLabel folderLink;
        private ContextMenuStrip contextMenu;
        private Label emptyLabel;
        private Label headerLabel;
        private ToolStripMenuItem checkUpdateMenuItem;
        private Button cancelButton;
        private Panel contentPanel;
        private LinkLabel downloadLinkLabel;
        private Label copyLinkHintLabel;
        private ToolStripMenuItem cancelMenuItem;
        private ToolStripMenuItem newPlaylistMenuItem;
        private ToolStripSeparator toolbarSeparator;
        private ToolStripMenuItem popularMenu;
        private ToolStripMenuItem clearRecentMenuItem;
        private ToolStripMenuItem dailymotionMenuItem;
        private ToolStripMenuItem englishMenuItem;
        private ToolStripMenuItem germanMenuItem;
        private ToolStripMenuItem aboutMenuItem2;
        private ToolStripMenuItem spanishMenuItem;
        private System.Windows.Forms.Timer pollTimer;
        private ToolStripSeparator languageSeparator;
        private ToolStripSeparator updateSeparator;
        private ToolStripMenuItem downloadAllMenuItem;
        private IconButton addButton;
        private IconButton facebookButton;
        private IconButton browseButton;
        private ToolStripMenuItem fileOpenMenuItem;
        private ToolStripMenuItem fileSaveMenuItem;
        private ToolStripMenuItem fileExitMenuItem;
        private ToolStripMenuItem fileSeparatorTwo;
        private ToolStripSeparator secondSeparator;
        private ToolStripMenuItem proxyMenuItem;
        private ToolStripMenuItem generalSettingsMenuItem;
        private ToolStripMenuItem bilibiliMenuItem;
        private ToolStripMenuItem advancedSettingsMenuItem;
        private ToolStripSeparator advancedSeparator;
        private ToolStripMenuItem pinterestMenuItem;
        private ToolStripMenuItem clearCacheMenuItem;
        private ToolStripMenuItem helpMenuItem2;
        private ToolStripMenuItem flickrMenuItem;
        private ToolStripMenuItem diagnosticsMenuItem;
        private ToolStripMenuItem bandcampMenuItem;
        private ToolStripMenuItem clearLogMenuItem;
        private ToolStripMenuItem odnoklassnikiMenuItem;
        private ToolStripMenuItem feedbackMenuItem;
        private ToolStripMenuItem licenseMenuItem;
        private ToolStripMenuItem registerMenuItem;
        private IconButton aboutButton;
        private System.Windows.Forms.Timer historyTimer;
        private ToolStripMenuItem buyMenuItem;
        private System.Windows.Forms.Timer cleanupTimer;
        private ToolStripMenuItem donateMenuItem;
        private ToolStripMenuItem mailRuMenuItem;
        private ToolStripSeparator shareSeparator;
        private ToolStripMenuItem facebookMenuItem;
        private ToolStripMenuItem twitterMenuItem;
        private ToolStripMenuItem emailMenuItem;
        private ToolStripMenuItem copyLinkMenuItem;
        private ToolStripMenuItem pasteLinkMenuItem;
        private ToolStripSeparator pasteSeparator;
        private LinkLabel aboutLink;
        private ToolStripSeparator popularMenuSeparator;
        private ToolStripMenuItem aboutUsMenuItem;
        private System.Windows.Forms.Timer hideTimer;
        private ToolStripMenuItem hideMenuItem;
        private NotifyIcon trayIcon;
        private ContextMenuStrip trayMenu;
        private ToolStripMenuItem showMenuItem;
        private ToolStripMenuItem hideTrayMenuItem;
        private Panel bottomPanel;
        private Label progressLabel;
        private PictureBox logoPictureBox;
        private Label statusLabel;
        private AdvancedProgressBar progressBar;
        private ContextMenuStrip itemContextMenu;
        private ToolStripMenuItem itemCopyMenuItem;
        private ToolStripMenuItem showHistoryMenuItem;
        private ToolStripMenuItem fullDetectionItem;
        private System.Windows.Forms.Timer animationTimer;
        private ToolStripSeparator itemSeparator;
        private ToolStripMenuItem itemRenameMenuItem;
        private ToolStripMenuItem itemSelectMenuItem;
        private ToolStripMenuItem itemInvertMenuItem;
        private ToolStripMenuItem itemRefreshMenuItem;
        private LinkLabel detailsLink;
        private ToolStripMenuItem forumMenuItem;
        private ToolStripMenuItem manualMenuItem;

        /// <summary>
        /// The order of steps matters here. Every lock, event, list and store is created before
        /// InitializeComponent, so any handler that fires while controls are being built finds them
        /// non-null. The Tick subscription comes last, after the designer has finished setting up
        /// the form.
        /// </summary>
        public Main()
        {
            syncLock = new object();
            syncLock2 = new object();
            lastSelection = new object();
            lastFilter = new object();
            pendingData = new object();
            cachedItems = new object();
            cachedState = new object();
            cachedResult = new object();
            // false means unsignalled. Any wait on these blocks until something calls Set.
            stopEvent = new ManualResetEvent(false);
            resumeEvent = new ManualResetEvent(false);
            pendingItems = new List<DliItem>();
            collectedItems = new List<DliItem>();
            finishedItems = new List<DliItem>();
            pendingItems2 = new List<DliItem>();
            // The settings store and proxyConfig are fresh instances per form. Nothing is loaded
            // into them here.
            currentState = new SettingsStore();
            proxyConfig = new StreamComparer();
            // Builds the controls and wires designer-declared handlers. It runs after the fields
            // above, so those handlers can rely on them.
            InitializeComponent();
            // Subscribed once per instance, so each tick makes a single OnIdleTimerTick call. It
            // takes effect only once the timer is enabled.
            autoSaveTimer.Tick += new EventHandler(OnIdleTimerTick);
        }
    }
}
