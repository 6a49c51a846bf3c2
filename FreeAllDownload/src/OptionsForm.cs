/*
 * Declares the state of an options dialog: six colours, delegate fields that back four public
 * events, six list items, the selected tab, a shared logger, static lookup tables and the dialog's
 * controls. The static constructor fills the shared tables once, before any instance exists. Each
 * instance constructor then runs base setup, the logger check, InitializeComponent, helper
 * creation, preset storage, log-level filling, Init and InitializeListItems, in that order.
 * Subscribers to the events are kept in the private delegate fields, which stay null until
 * something subscribes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        private const string PrerequisiteCheckName = "PrerequisiteCheck";
        /// <summary>
        /// The six ListViewItem fields declared below match this count of six.
        /// </summary>
        private const int MaxItemCount = 6;

        /// <summary>
        /// Color.FromArgb with three arguments gives an opaque colour with alpha 255, so (226, 227,
        /// 234) is fully opaque. These are not readonly, so each form holds its own copy and may
        /// change it.
        /// </summary>
        private Color DefaultTextColor = Color.FromArgb(226, 227, 234);
        private Color HighlightColor = Color.FromArgb(171, 173, 179);
        private Color DisabledColor = Color.FromArgb(227, 233, 239);
        private Color LightBlueColor = Color.FromArgb(181, 207, 231);
        private Color DarkBlueColor = Color.FromArgb(61, 123, 173);
        private Color SoftBlueColor = Color.FromArgb(183, 217, 237);

        /// <summary>
        /// These fields are the backing stores for the four events at the end of the class. They
        /// are null until a handler is added, so any code that invokes them must allow for null.
        /// </summary>
        private VoidDelegate SavedCallback;
        private VoidDelegate ReloadCallback;
        private PerformRegistrationDelegate performRegistration;
        private VoidDelegate onCompleted;

        private ListViewItem FirstOptionItem;
        private ListViewItem SecondOptionItem;
        private ListViewItem ThirdOptionItem;
        private ListViewItem FourthOptionItem;
        private ListViewItem FifthOptionItem;
        private ListViewItem SixthOptionItem;

        /// <summary>
        /// A new form starts on TabType.General until something assigns another value.
        /// </summary>
        private TabType selectedTab = TabType.General;

        /// <summary>
        /// This field is static, so one logger is shared by every instance of the form.
        /// </summary>
        private static ILogWriter log;

        private int savedLanguageIndex;

        private int logLevel = 5;

        /// <summary>
        /// NamedValues and DateFormats are static: the static constructor builds them once, and all
        /// instances share the same objects.
        /// </summary>
        private static IDictionary<string, string> NamedValues;

        /// <summary>
        /// This holds the caller's list reference as given, not a copy, so later changes the caller
        /// makes to that list are visible here.
        /// </summary>
        private IList<AlnoZa.Presets.Preset> AvailablePresets;

        /// <summary>
        /// Being static, this counter is shared across all instances and starts at 0.
        /// </summary>
        private static int nextId;

        private FormInitializer initializer;

        /// <summary>
        /// Instance field initializers run before the base constructor call, so these three strings
        /// are loaded before OptionsFormBase(parent) executes.
        /// </summary>
        private IList<string> levelNames = new List<string>()
        {
            StringTable.GetString(48328),
            StringTable.GetString(48358),
            StringTable.GetString(48388)
        };

        private static string[] DateFormats;

        private bool registrationInProgress;

        private IContainer components;
        private Button primaryButton;
        private Button secondaryButton;
        private ToolTip ToolTipHelper;
        private Label infoLabel;
        /// <summary>
        /// This property reads websiteLinkLabel on each access, so it always returns that field's
        /// current value rather than holding a control of its own.
        /// </summary>
        private LinkLabel helpLinkLabel => websiteLinkLabel;
        private FolderBrowserDialog folderBrowserDialog;
        private IconButton PrimaryIconButton;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem clearMenuItem;
        private TabPage generalTab;
        private TextBox generalPathTextBox;
        private TextBox generalNameTextBox;
        private TextBox generalSizeTextBox;
        private TextBox numericTextBox;
        private ComboBox proxyTypeCombo;
        private LinkLabel generalLinkLabel;
        private Label generalHintLabel;
        private Label generalTitleLabel;
        private Label generalCaptionLabel;
        private Label generalNoteLabel;
        private TabPage downloadsTab;
        private CheckBox downloadsAutoCheckBox;
        private ComboBox LanguageCombo;
        private Label downloadsFormatLabel;
        private Label downloadsFolderLabel;
        private Button downloadsBrowseButton;
        private CheckBox downloadsOverwriteCheckBox;
        private Button ConfirmButton;
        /// <summary>
        /// The new modifier hides Form.CancelButton, so within this class CancelButton refers to
        /// this Button field, not to the form's inherited cancel-button property.
        /// </summary>
        private new Button CancelButton;
        private CheckBox downloadsResumeCheckBox;
        private Button downloadsOpenButton;
        private Label downloadsSpeedLabel;
        private Label downloadsLimitLabel;
        private ComboBox LogLevelCombo;
        private Label logStatusLabel;
        private CheckBox logEnabledCheckBox;
        private CheckBox historyClearOnExitCheckBox;
        private CheckBox historyShowCheckBox;
        private CheckBox historyKeepCheckBox;
        private TabPage historyTab;
        private TextBox historyFilterTextBox;
        private Label historyFilterLabel;
        private CheckBox historyPrivateCheckBox;
        private CheckBox historyOptionCheckBox;
        private CheckBox historyCountCheckBox;
        private CheckBox historySizeCheckBox;
        private CheckBox historyIconCheckBox;
        private TabPage toolbarTab;
        private IconButton AddButton;
        private IconButton RemoveButton;
        private Label ListHintLabel;
        private Label FirstHintLabel;
        private Label SecondHintLabel;
        private Label ThirdHintLabel;
        private Label toolbarStatusLabel;
        private ListView PresetListView;
        private ColumnHeader toolbarNameColumn;
        private TextBox separatorTextBox;
        private TextBox suffixTextBox;
        private Label toolbarUrlLabel;
        private CheckBox toolbarVisibleCheckBox;
        private CheckBox autoStartCheck;
        private CheckBox confirmCheck;
        private Label updatesLabel;
        private Label updatesVersionLabel;
        private ComboBox PresetCombo;
        private Label updatesChannelLabel;
        private Label updatesStatusLabel;
        private Label updatesDateLabel;
        private TabPage outputTab;
        private CheckBox useDefaultName;
        private CheckBox aboutTrayCheckBox;
        private ComboBox QualityCombo;
        private CheckBox keepOpenCheck;
        private CheckBox aboutAutoCheckBox;
        private TextBox outputFolderBox;
        private Label aboutNameLabel;
        private CheckBox notifyCheck;
        private CheckBox aboutLogCheckBox;
        private Label aboutLogLabel;
        private Label aboutInfoLabel;
        private SplitButton aboutSplitButton;
        private TabPage advancedTab2;
        private CheckBox advancedDebugCheckBox;
        private NumericUpDown TimeoutUpDown;
        private Label TimeoutLabel;
        private CheckBox advancedProxyCheckBox;
        private CheckBox advancedSslCheckBox;
        private CheckBox advancedCacheCheckBox;
        private CheckBox advancedCookieCheckBox;
        private CheckBox FirstOptionCheck;
        /// <summary>
        /// Like helpLinkLabel, this forwards each read to secondOptionCheck rather than storing a
        /// control.
        /// </summary>
        private CheckBox SecondOptionCheck => secondOptionCheck;
        private CheckBox ThirdOptionCheck;
        private CheckBox advancedCompressCheckBox;
        private TabPage proxyTab;
        private TextBox customFolderTextBox;
        private Label proxyHostLabel => generalLabel2;
        private LinkLabel proxyHelpLinkLabel;
        private NumericUpDown RetryCountUpDown;
        private Label RetryCountLabel;
        private CheckBox accelerateEncodingCheckBox;
        private Label proxyUserLabel => generalLabel4;
        private PictureBox activationPictureBox;
        private CheckBox delayCheck;
        private LinkLabel gpuHintLinkLabel;
        private PictureBox gpuIconPictureBox;
        private TabControl optionsTabControl;
        private CheckBox proxyBypassCheckBox;
        private CheckBox proxyOptionCheckBox;
        private NumericUpDown ThreadCountUpDown;
        private Label threadCountLabel;
        private Button proxyTestButton;
        private NumericUpDown BufferSizeUpDown;
        private CheckBox BufferEnabledCheck;
        private CheckBox proxyNoLogCheckBox;
        private ComboBox DateFormatCombo;
        private Label proxyTypeLabel;
        private ComboBox ThemeCombo;
        private Label ThemeLabel;
        private Label proxyAddressLabel;
        private Button activateButton;
        private CheckBox proxyAutoCheckBox;
        private CheckBox proxyAuthCheckBox;
        private Panel proxyPanel;
        private TabPage advancedTab;
        private TextBox scriptsPathTextBox;
        private TextBox templateTextBox;
        private Label scriptsPathLabel;
        private Label scriptsArgsLabel;
        private ComboBox videoSiteCombo;
        private Label scriptsEventLabel;
        private ComboBox CodecCombo;
        private CheckBox scriptsEnabledCheckBox;
        private CheckBox scriptsWaitCheckBox;
        private ComboBox cookiePolicyCombo;
        private CheckBox VerboseCheck;
        private CheckBox scriptsErrorCheckBox;
        private CheckBox scriptsSilentCheckBox;
        private CheckBox scriptsElevateCheckBox;
        private ComboBox updateCheckCombo;
        private Label scriptsTimeoutLabel;
        private CheckBox scriptsRetryCheckBox;
        private NumericUpDown PriorityUpDown;
        private Label scriptsRetryLabel;
        private CheckBox scriptsDebugCheckBox;

        /// <summary>
        /// The runtime runs this once, before the first instance is created or a static member is
        /// used. If it throws, the type becomes unusable and later uses throw
        /// TypeInitializationException.
        /// </summary>
        static OptionsForm()
        {
            // NamedValues is created first, so it is already non-null for anything called later in
            // this constructor.
            NamedValues = new Dictionary<string, string>();
            // Eleven strings are loaded here, one per StringTable lookup, and their order in the
            // array is fixed by this list.
            DateFormats = new string[]
            {
                StringTable.GetString(48080),
                StringTable.GetString(48104),
                StringTable.GetString(48124),
                StringTable.GetString(48148),
                StringTable.GetString(48168),
                StringTable.GetString(48192),
                StringTable.GetString(48216),
                StringTable.GetString(48236),
                StringTable.GetString(48260),
                StringTable.GetString(48280),
                StringTable.GetString(48304)
            };
            // This runs last, after both static tables already exist.
            InitSeparatorMap();
        }

        /// <summary>
        /// The parent form goes to the base constructor, which runs before any statement in this
        /// body.
        /// </summary>
        public OptionsForm(Form parent, IList<AlnoZa.Presets.Preset> presets)
            : base(parent)
        {
            // Only the first instance creates the logger; later instances reuse it. The name comes
            // from GetType(), the runtime type, so a derived form constructed first would name the
            // shared logger.
            if (log == null)
            {
                log = Logger.GetLogger(GetType().Name);
            }
            // LogLevelCombo is used a few statements later, so it must already be assigned by the
            // time this call returns.
            InitializeComponent();
            // The helper receives this form as its owner while the form is still under
            // construction.
            initializer = new FormInitializer { OwnerForm = this };
            // No null check is made, so a null presets argument is stored as null.
            AvailablePresets = presets;
            // The log levels are added after InitializeComponent, so they appear after any items
            // the combo already holds.
            LogLevelCombo.Items.AddRange(GetLogginLevels());
            Init();
            InitializeListItems();
        }

        /// <summary>
        /// The add and remove accessors pass handlers straight to SavedCallback. Removing a handler
        /// that was never added leaves the delegate unchanged.
        /// </summary>
        public event VoidDelegate ClearHistoryClicked
        {
            add { SavedCallback += value; }
            remove { SavedCallback -= value; }
        }

        /// <summary>
        /// Handlers are combined into ReloadCallback; adding the same handler twice means it is
        /// invoked twice.
        /// </summary>
        public event VoidDelegate ResetToDefaultsClicked
        {
            add { ReloadCallback += value; }
            remove { ReloadCallback -= value; }
        }

        /// <summary>
        /// Handlers are kept in performRegistration with the same add and remove behaviour as the
        /// other events.
        /// </summary>
        public event PerformRegistrationDelegate PerformRegistration
        {
            add { performRegistration += value; }
            remove { performRegistration -= value; }
        }

        /// <summary>
        /// Subscribers are stored in onCompleted, so invoking that field is what notifies them.
        /// </summary>
        public event VoidDelegate InstallToolbar
        {
            add { onCompleted += value; }
            remove { onCompleted -= value; }
        }
    }
}
