/*
 * A partial part of OptionsForm declares the controls its InitializeComponent creates under
 * generic names. It then gives the other parts descriptive read-only properties that return those
 * same fields, often two or three names per control. Because every alias is computed on each read,
 * all names of a control always reach one object, and they follow the field if it is reassigned.
 * The part also holds the requested tab and the buy link's top, and has small methods that return
 * localized list texts from the Res resource class, one property per call.
 */
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using Res = AlnoZa.Controls.Languages.OptionsForm;

namespace FreeAllDownload
{
    /// <summary>
    /// What the other parts of OptionsForm call but no part declares: the controls that
    /// InitializeComponent (OptionsForm.InitializeComponent) creates, the other names the parts use for those same
    /// controls, the tab asked for, the buy link's designer top and the texts of the lists.
    /// </summary>
    public partial class OptionsForm : OptionsFormBase
    {
        #region Controls that InitializeComponent creates

        /// <summary>
        /// These fields stay null until InitializeComponent assigns them, so any alias below read
        /// before then also returns null.
        /// </summary>
        private ContextMenuStrip folderMenuStrip;
        private ToolStripMenuItem resetFolderMenuItem;
        private Button okButton;
        private Button closeButton;
        private LinkLabel websiteLinkLabel;
        private Button helpButton;
        private Label generalLabel1;
        private TextBox generalTextBox1;
        private TextBox generalTextBox2;
        private TextBox generalTextBox3;
        private LinkLabel forumLinkLabel;
        private Label generalLabel2;
        private Label generalLabel3;
        private Label generalLabel4;
        private Label generalLabel5;
        private TabPage settingsTab;
        private CheckBox settingsCheck1;
        private CheckBox settingsCheck2;
        private CheckBox settingsCheck3;
        private CheckBox settingsCheck4;
        private CheckBox settingsCheck5;
        private Label settingsLabel1;
        private Label settingsLabel2;
        private Button settingsButton;
        private CheckBox settingsCheck6;
        private CheckBox settingsCheck7;
        private Button openLogsFolderButton;
        private Label settingsLabel3;
        private Label settingsLabel4;
        private CheckBox settingsCheck8;
        private CheckBox settingsCheck9;
        private CheckBox settingsCheck10;
        private TabPage extraTab;
        private TextBox extraTextBox;
        private Label extraLabel;
        private CheckBox extraCheck1;
        private CheckBox extraCheck2;
        private CheckBox extraCheck3;
        private CheckBox extraCheck4;
        private CheckBox extraCheck5;
        private TabPage presetsTab;
        private Label presetsLabel1;
        private ColumnHeader presetColumnHeader;
        private Label presetsLabel2;
        private Label presetsLabel3;
        private CheckBox presetsCheck;
        private Label presetsLabel4;
        private Label presetsLabel5;
        private Label presetsLabel6;
        private Label presetsLabel7;
        private Label presetsLabel8;
        private CheckBox outputCheck1;
        private CheckBox outputCheck2;
        private CheckBox outputCheck3;
        private CheckBox outputCheck4;
        private CheckBox outputCheck5;
        private Label outputFolderLabel;
        private CheckBox outputCheck6;
        private Label outputLabel1;
        private Label outputLabel2;
        private SplitButton browseSplitButton;
        private TabPage downloadTab;
        private CheckBox downloadCheck1;
        private CheckBox downloadCheck2;
        private CheckBox downloadCheck3;
        private CheckBox downloadCheck4;
        private CheckBox downloadCheck5;
        private CheckBox downloadCheck6;
        private CheckBox downloadCheck7;
        private CheckBox downloadCheck8;
        private CheckBox downloadCheck9;
        private CheckBox downloadCheck10;
        private CheckBox secondOptionCheck;
        private CheckBox hardwareCheck;
        private CheckBox downloadCheck11;
        private TabPage systemTab;
        private Label systemLabel1;
        private Panel systemPanel;
        private Label updateCheckLabel;
        private Label panelHintLabel;
        private Label systemLabel2;
        private LinkLabel systemLinkLabel;
        private Label systemLabel3;
        private Label advancedLabel1;
        private TextBox advancedTextBox;
        private Label advancedLabel2;
        private Label advancedLabel3;

        #endregion

        #region The names the other parts use for the same controls

        // Tabs, in TabType order.
        private TabPage premiumTab => systemTab;
        /// <summary>
        /// This maps the General tab to downloadTab, the control whose check boxes the General tab
        /// aliases below use.
        /// </summary>
        private TabPage defaultTab => downloadTab;
        private TabPage filenameTab => presetsTab;
        /// <summary>
        /// This is read-only, but it reads extraTab, so once tagsTabPage's setter stores null,
        /// tagsTab returns null as well.
        /// </summary>
        private TabPage tagsTab => extraTab;
        /// <summary>DoSetControlValues clears it when it removes the Tags tab.</summary>
        private TabPage tagsTabPage { get { return extraTab; } set { extraTab = value; } }
        private TabPage advancedOptionsTab => settingsTab;

        // Premium tab.
        private Panel bottomControl => systemPanel;
        /// <summary>
        /// buySubscriptionLinkLabel and subscriptionLinkLabel both return systemLinkLabel.
        /// FormInitializer's maximum-size change and any move made through buySubscriptionLinkTop
        /// therefore act on the same label.
        /// </summary>
        private LinkLabel buySubscriptionLinkLabel => systemLinkLabel;
        private Label customFolderLabel => systemLabel2;
        private Label expiryLabel => systemLabel3;
        /// <summary>
        /// FormInitializer moves this box 2 pixels down at high DPI, so moving customFolderTextBox
        /// anywhere else also shifts the activation key box.
        /// </summary>
        private TextBox activationKeyTextBox => customFolderTextBox;
        private LinkLabel subscriptionLinkLabel => systemLinkLabel;

        // General tab (DoSetControlValues name / RememberControlValues name).
        private CheckBox autoPasteUrlCheck => downloadCheck1;
        private CheckBox checkBoxAutoPaste => downloadCheck1;
        private CheckBox autoDownloadCheck => downloadCheck2;
        private CheckBox checkBoxAutoDownload => downloadCheck2;
        private CheckBox autoRedownloadFailedCheck => downloadCheck3;
        /// <summary>
        /// The same check box as autoRedownloadFailedCheck, so both names always report one Checked
        /// state.
        /// </summary>
        private CheckBox checkBoxNoMoreAttempts => downloadCheck3;
        private CheckBox askToPastePlaylistCheck => downloadCheck4;
        private CheckBox checkBoxRequestPlaylist => downloadCheck4;
        private CheckBox askToPasteAddedUrlsCheck => downloadCheck5;
        private CheckBox checkBoxRequestAddedUrls => downloadCheck5;
        private CheckBox askAboutITunesUnsupportedCheck => downloadCheck6;
        private CheckBox checkBoxAskAboutiTunesPlaylist => downloadCheck6;
        private CheckBox simplifiedPlaylistCheck => downloadCheck7;
        private CheckBox checkBoxSimplifiedPlaylist => downloadCheck7;
        private CheckBox conversionAfterDownloadCheck => downloadCheck8;
        private CheckBox checkBoxConvert => downloadCheck8;
        private CheckBox shutDownCheck => downloadCheck9;
        private CheckBox checkBoxShutDown => downloadCheck9;
        private CheckBox minimizeToTrayCheck => downloadCheck10;
        private CheckBox _minimizeToSystemTray => downloadCheck10;
        private CheckBox enableSoundsCheck => downloadCheck11;
        private CheckBox checkBoxEnableSounds => downloadCheck11;
        /// <summary>
        /// addToIECheck and checkBoxAddToIECtxMenu return secondOptionCheck, and the next pair
        /// returns hardwareCheck. The General tab uses these fields whatever their names.
        /// </summary>
        private CheckBox addToIECheck => secondOptionCheck;
        private CheckBox checkBoxAddToIECtxMenu => secondOptionCheck;
        private CheckBox contextMenuCheck => hardwareCheck;
        private CheckBox checkBoxShowInBrowserCtxMenu => hardwareCheck;

        // Output tab.
        private CheckBox createITunesPlaylistCheck => outputCheck1;
        private CheckBox checkBoxPlaylistItunes => outputCheck1;
        private CheckBox createM3UPlaylistCheck => outputCheck2;
        private CheckBox checkBoxPlaylistFile => outputCheck2;
        /// <summary>Without the M3U option the title length row moves up into the M3U row.</summary>
        private CheckBox bufferAnchorLabel => outputCheck2;
        private CheckBox createPlaylistFolderCheck => outputCheck3;
        private CheckBox checkBoxCreateFolderForPlaylist => outputCheck3;
        private CheckBox saveOriginalFilesCheck => outputCheck4;
        private CheckBox checkBoxSaveOriginalFiles => outputCheck4;
        private CheckBox saveCoverCheck => outputCheck5;
        private CheckBox checkBoxSaveCover => outputCheck5;
        private CheckBox downloadSubtitlesCheck => outputCheck6;
        private CheckBox checkBoxDownloadSubtitles => outputCheck6;

        // Filename tab.
        private Label titleLabel => presetsLabel2;
        private CheckBox replaceUmlautsCheck => presetsCheck;
        private CheckBox checkBoxReplaceUmlauts => presetsCheck;
        /// <summary>
        /// This is a third name for the umlaut check box presetsCheck, so it reports the same
        /// Checked state as replaceUmlautsCheck.
        /// </summary>
        private CheckBox checkBoxNote => presetsCheck;
        /// <summary>
        /// labelNote is presetsLabel3, and titleLabel is presetsLabel2.
        /// </summary>
        private Label labelNote => presetsLabel3;

        // Tags tab.
        private CheckBox autoNumberTracksCheck => extraCheck1;
        private CheckBox checkBoxAutoNumberTracks => extraCheck1;
        private CheckBox autoCompleteTagsCheck => extraCheck2;
        private CheckBox checkBoxTags => extraCheck2;
        private CheckBox writeYearCheck => extraCheck3;
        private CheckBox checkBoxWriteCurrentYear => extraCheck3;
        private CheckBox useTitleCheck => extraCheck4;
        private CheckBox checkBoxTitle => extraCheck4;
        private CheckBox addArtworkCheck => extraCheck5;
        private CheckBox checkBoxUseCover => extraCheck5;
        /// <summary>
        /// Both names return extraTabox's single field, extraTextBox, so the default comment is one
        /// text value read and written through either name.
        /// </summary>
        private TextBox defaultCommentTextBox => extraTextBox;
        private TextBox textBoxComment => extraTextBox;

        // Advanced tab.
        private CheckBox saveHistoryCheck => settingsCheck1;
        private CheckBox checkBoxHistory => settingsCheck1;
        private CheckBox fullDetectionCheck => settingsCheck2;
        private CheckBox checkBoxFullDetection => settingsCheck2;
        private CheckBox show3DFormatsCheck => settingsCheck3;
        private CheckBox checkBox3Dvideo => settingsCheck3;
        private CheckBox parseDMPlaylistsCheck => settingsCheck4;
        private CheckBox checkBoxParseDMPlaylists => settingsCheck4;
        private CheckBox nonVisualAccessCheck => settingsCheck5;
        private CheckBox checkBoxNonVisual => settingsCheck5;
        private CheckBox fifoProcessingCheck => settingsCheck6;
        private CheckBox checkBoxFIFOProcessing => settingsCheck6;
        private CheckBox conversionPriorityCheck => settingsCheck7;
        private CheckBox checkBoxConversionPriority => settingsCheck7;
        private CheckBox limitThreadsCheck => settingsCheck8;
        /// <summary>
        /// checkBoxLimit3 is the same control as limitThreadsCheck, settingsCheck8.
        /// </summary>
        private CheckBox checkBoxLimit3 => settingsCheck8;

        // Proxy tab.
        private TextBox proxyAddressTextBox => generalTextBox1;
        private TextBox textBoxProxyAddress => generalTextBox1;
        /// <summary>
        /// proxyAddressTextBox, textBoxProxyAddress and proxyHostTextBox all return
        /// generalTextBox1, so the address and the host are one text value.
        /// </summary>
        private TextBox proxyHostTextBox => generalTextBox1;
        private TextBox proxyUserNameTextBox => generalTextBox2;
        private TextBox textBoxProxyUser => generalTextBox2;
        private TextBox proxyPasswordTextBox => generalTextBox3;
        private TextBox textBoxProxyPassword => generalTextBox3;
        /// <summary>
        /// The port box is numericTextBox, typed as a plain TextBox. Its label is generalLabel3,
        /// and the password label is generalLabel5.
        /// </summary>
        private TextBox proxyPortTextBox => numericTextBox;
        private LinkLabel guidesLinkLabel => forumLinkLabel;
        private Label proxyPortLabel => generalLabel3;
        private Label proxyPasswordLabel => generalLabel5;

        // Accounts tab.
        private TextBox nicoPasswordTextBox => advancedTextBox;
        /// <summary>
        /// Both Accounts names return advancedTextBox.
        /// </summary>
        private TextBox textBoxNicoVideoPasswd => advancedTextBox;

        #endregion

        /// <summary>
        /// This starts as General, value 1, so unless it is changed the tab asked for is the one
        /// defaultTab returns.
        /// </summary>
        private TabType m_CurrentTabType = TabType.General;

        /// <summary>0 until ApplyActivationLayout reads the designer position.</summary>
        private int buySubscriptionLinkTop;

        #region Texts of the lists

        /// <summary>
        /// Each call reads Res again rather than keeping a copy, so the text is whatever Res
        /// returns at the moment of the call.
        /// </summary>
        private string GetNumberingText() { return Res.Numbering; }
        private string GetTitleText() { return Res.Title; }
        private string GetDownloadDateText() { return Res.DownloadDate; }
        private string GetUploadDateText() { return Res.UploadDate; }
        private string GetAuthorText() { return Res.Author; }
        private string GetResolutionStandardText() { return Res.ResolutionStandard; }

        // The items are numbered in NamePart order: Numbering, Title, UploadDate, DownloadDate, Author, ResolutionStandard.
        private string GetFirstItemText() { return GetNumberingText(); }
        private string GetSecondItemText() { return GetTitleText(); }
        /// <summary>
        /// The third item is the upload date and the fourth the download date, the reverse of
        /// NamePart, where DownloadDate is 2 and UploadDate is 3. Item position minus one equals
        /// the NamePart value for Numbering 0, Title 1, Author 4 and ResolutionStandard 5, but not
        /// for the two date parts.
        /// </summary>
        private string GetThirdItemText() { return GetUploadDateText(); }
        private string GetFourthItemText() { return GetDownloadDateText(); }
        private string GetFifthItemText() { return GetAuthorText(); }
        private string GetSixthItemText() { return GetResolutionStandardText(); }

        /// <summary>
        /// The tool-tip text comes from the resource for using cookies.
        /// </summary>
        private string GetVerboseToolTipText() { return Res.UseCookiesToolTip; }

        /// <summary>
        /// The three codec names come in the order audio, video, preset, which is positions 0 to 2
        /// in a list filled in call order.
        /// </summary>
        private string GetFirstCodecName() { return Res.CodecAudio; }
        private string GetSecondCodecName() { return Res.CodecVideo; }
        private string GetThirdCodecName() { return Res.CodecPreset; }

        /// <summary>
        /// The first update option is automatic checking and the second is no checking.
        /// </summary>
        private string FirstUpdateOptionText() { return Res.CheckForUpdatesAutomatically; }
        private string SecondUpdateOptionText() { return Res.DoNotCheckForUpdates; }

        /// <summary>
        /// The proxy options come in the order no proxy, system proxy, manual proxy.
        /// </summary>
        private string FirstProxyOptionText() { return Res.NoProxy; }
        private string SecondProxyOptionText() { return Res.SystemProxy; }
        private string ThirdProxyOptionText() { return Res.ManualProxy; }

        /// <summary>
        /// The clear-history options come in the order daily, weekly, every 20 days.
        /// </summary>
        private string FirstClearHistoryOptionText() { return Res.ClearHistoryDaily; }
        private string SecondClearHistoryOptionText() { return Res.ClearHistoryWeekly; }
        private string ThirdClearHistoryOptionText() { return Res.ClearHistoryEvery20Days; }

        #endregion
    }
}
