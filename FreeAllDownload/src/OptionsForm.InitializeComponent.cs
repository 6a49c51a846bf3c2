/*
 * Builds the tabbed options dialog, setting each control's resources, numeric limits, defaults and
 * event handlers.
 */
#region

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;

#endregion

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        #region Constructors

        /// <summary>
        /// Layout stays suspended until every control is configured, so each container lays out
        /// once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(OptionsForm));
            ToolTipHelper = new ToolTip(components);
            folderMenuStrip = new ContextMenuStrip(components);
            resetFolderMenuItem = new ToolStripMenuItem();
            okButton = new Button();
            closeButton = new Button();
            websiteLinkLabel = new LinkLabel();
            infoLabel = new Label();
            PrimaryIconButton = new IconButton();
            generalTab = new TabPage();
            helpButton = new Button();
            ThreadCountUpDown = new NumericUpDown();
            generalLabel1 = new Label();
            generalTextBox1 = new TextBox();
            generalTextBox2 = new TextBox();
            generalTextBox3 = new TextBox();
            numericTextBox = new TextBox();
            proxyTypeCombo = new ComboBox();
            forumLinkLabel = new LinkLabel();
            generalLabel2 = new Label();
            generalLabel3 = new Label();
            generalLabel4 = new Label();
            generalLabel5 = new Label();
            settingsTab = new TabPage();
            settingsCheck1 = new CheckBox();
            settingsCheck2 = new CheckBox();
            ThemeCombo = new ComboBox();
            ThemeLabel = new Label();
            settingsCheck3 = new CheckBox();
            settingsCheck4 = new CheckBox();
            settingsCheck5 = new CheckBox();
            LanguageCombo = new ComboBox();
            settingsLabel1 = new Label();
            settingsLabel2 = new Label();
            settingsButton = new Button();
            settingsCheck6 = new CheckBox();
            ConfirmButton = new Button();
            CancelButton = new Button();
            settingsCheck7 = new CheckBox();
            openLogsFolderButton = new Button();
            settingsLabel3 = new Label();
            settingsLabel4 = new Label();
            LogLevelCombo = new ComboBox();
            logStatusLabel = new Label();
            logEnabledCheckBox = new CheckBox();
            settingsCheck8 = new CheckBox();
            settingsCheck9 = new CheckBox();
            settingsCheck10 = new CheckBox();
            extraTab = new TabPage();
            extraTextBox = new TextBox();
            extraLabel = new Label();
            extraCheck1 = new CheckBox();
            extraCheck2 = new CheckBox();
            extraCheck3 = new CheckBox();
            extraCheck4 = new CheckBox();
            extraCheck5 = new CheckBox();
            presetsTab = new TabPage();
            DateFormatCombo = new ComboBox();
            presetsLabel1 = new Label();
            AddButton = new IconButton();
            RemoveButton = new IconButton();
            ListHintLabel = new Label();
            FirstHintLabel = new Label();
            SecondHintLabel = new Label();
            PresetListView = new ListView();
            presetColumnHeader = new ColumnHeader();
            ThirdHintLabel = new Label();
            presetsLabel2 = new Label();
            separatorTextBox = new TextBox();
            suffixTextBox = new TextBox();
            presetsLabel3 = new Label();
            presetsCheck = new CheckBox();
            autoStartCheck = new CheckBox();
            confirmCheck = new CheckBox();
            presetsLabel4 = new Label();
            presetsLabel5 = new Label();
            PresetCombo = new ComboBox();
            presetsLabel6 = new Label();
            presetsLabel7 = new Label();
            presetsLabel8 = new Label();
            outputTab = new TabPage();
            outputCheck1 = new CheckBox();
            outputCheck2 = new CheckBox();
            outputCheck3 = new CheckBox();
            CodecCombo = new ComboBox();
            BufferSizeUpDown = new NumericUpDown();
            BufferEnabledCheck = new CheckBox();
            useDefaultName = new CheckBox();
            outputCheck4 = new CheckBox();
            QualityCombo = new ComboBox();
            keepOpenCheck = new CheckBox();
            outputCheck5 = new CheckBox();
            outputFolderBox = new TextBox();
            outputFolderLabel = new Label();
            notifyCheck = new CheckBox();
            outputCheck6 = new CheckBox();
            outputLabel1 = new Label();
            outputLabel2 = new Label();
            browseSplitButton = new SplitButton();
            downloadTab = new TabPage();
            downloadCheck1 = new CheckBox();
            downloadCheck2 = new CheckBox();
            downloadCheck3 = new CheckBox();
            downloadCheck4 = new CheckBox();
            downloadCheck5 = new CheckBox();
            downloadCheck6 = new CheckBox();
            TimeoutUpDown = new NumericUpDown();
            TimeoutLabel = new Label();
            downloadCheck7 = new CheckBox();
            downloadCheck8 = new CheckBox();
            downloadCheck9 = new CheckBox();
            downloadCheck10 = new CheckBox();
            FirstOptionCheck = new CheckBox();
            secondOptionCheck = new CheckBox();
            hardwareCheck = new CheckBox();
            downloadCheck11 = new CheckBox();
            systemTab = new TabPage();
            PriorityUpDown = new NumericUpDown();
            systemLabel1 = new Label();
            systemPanel = new Panel();
            updateCheckCombo = new ComboBox();
            updateCheckLabel = new Label();
            delayCheck = new CheckBox();
            panelHintLabel = new Label();
            accelerateEncodingCheckBox = new CheckBox();
            gpuIconPictureBox = new PictureBox();
            gpuHintLinkLabel = new LinkLabel();
            activationPictureBox = new PictureBox();
            RetryCountUpDown = new NumericUpDown();
            RetryCountLabel = new Label();
            activateButton = new Button();
            customFolderTextBox = new TextBox();
            systemLabel2 = new Label();
            systemLinkLabel = new LinkLabel();
            systemLabel3 = new Label();
            optionsTabControl = new TabControl();
            advancedTab = new TabPage();
            cookiePolicyCombo = new ComboBox();
            VerboseCheck = new CheckBox();
            videoSiteCombo = new ComboBox();
            advancedLabel1 = new Label();
            advancedTextBox = new TextBox();
            templateTextBox = new TextBox();
            advancedLabel2 = new Label();
            advancedLabel3 = new Label();
            folderBrowserDialog = new FolderBrowserDialog();
            folderMenuStrip.SuspendLayout();
            generalTab.SuspendLayout();
            ((ISupportInitialize)(ThreadCountUpDown)).BeginInit();
            settingsTab.SuspendLayout();
            extraTab.SuspendLayout();
            presetsTab.SuspendLayout();
            outputTab.SuspendLayout();
            ((ISupportInitialize)(BufferSizeUpDown)).BeginInit();
            downloadTab.SuspendLayout();
            ((ISupportInitialize)(TimeoutUpDown)).BeginInit();
            systemTab.SuspendLayout();
            ((ISupportInitialize)(PriorityUpDown)).BeginInit();
            systemPanel.SuspendLayout();
            ((ISupportInitialize)(gpuIconPictureBox)).BeginInit();
            ((ISupportInitialize)(activationPictureBox)).BeginInit();
            ((ISupportInitialize)(RetryCountUpDown)).BeginInit();
            optionsTabControl.SuspendLayout();
            advancedTab.SuspendLayout();
            SuspendLayout();
            // 
            // FolderMenuStrip
            // 
            folderMenuStrip.Items.AddRange(new ToolStripItem[] { resetFolderMenuItem });
            folderMenuStrip.Name = StringTable.Get(51558);
            resources.ApplyResources(folderMenuStrip, StringTable.Get(51606));
            // 
            // ResetFolderMenuItem
            // 
            resetFolderMenuItem.Name = StringTable.Get(51654);
            resources.ApplyResources(resetFolderMenuItem, StringTable.Get(51698));
            resetFolderMenuItem.Click += OnResetFolderClick;
            // 
            // OKButton
            // 
            resources.ApplyResources(okButton, StringTable.Get(51742));
            okButton.Name = StringTable.Get(51756);
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += OnOkClick;
            // 
            // CloseButton
            // 
            resources.ApplyResources(closeButton, StringTable.Get(51770));
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Name = StringTable.Get(51792);
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += OnCancelClick;
            // 
            // WebsiteLinkLabel
            // 
            websiteLinkLabel.ActiveLinkColor = Color.FromArgb(17, 88, 206);
            resources.ApplyResources(websiteLinkLabel, StringTable.Get(51814));
            websiteLinkLabel.LinkColor = Color.FromArgb(17, 88, 206);
            websiteLinkLabel.Name = StringTable.Get(51834);
            websiteLinkLabel.TabStop = true;
            websiteLinkLabel.LinkClicked += OnWebsiteLinkClicked;
            // 
            // InfoLabel
            // 
            resources.ApplyResources(infoLabel, StringTable.Get(51854));
            infoLabel.Name = StringTable.Get(51888);
            // 
            // PrimaryIconButton
            // 
            PrimaryIconButton.AlternateState = false;
            resources.ApplyResources(PrimaryIconButton, StringTable.Get(51922));
            PrimaryIconButton.BackColor = Color.White;
            PrimaryIconButton.DrawDownInPressedState = true;
            PrimaryIconButton.DrawFocusOnPressed = false;
            PrimaryIconButton.ForeColor = Color.FromArgb(17, 88, 206);
            PrimaryIconButton.HighlightColor = Color.White;
            PrimaryIconButton.Highlighted = false;
            PrimaryIconButton.HoverColor = Color.Empty;
            PrimaryIconButton.ImageAlign = ContentAlignment.TopLeft;
            PrimaryIconButton.ImageSize = new Size(13, 15);
            PrimaryIconButton.Name = StringTable.Get(51958);
            PrimaryIconButton.TextAlign = ContentAlignment.MiddleLeft;
            PrimaryIconButton.TextHighlightColor = SystemColors.HotTrack;
            PrimaryIconButton.TextHOffset = 6;
            PrimaryIconButton.TextVOffset = 1;
            PrimaryIconButton.Click += OnDownloadAppClick;
            // 
            // GeneralTab
            // 
            generalTab.Controls.Add(helpButton);
            generalTab.Controls.Add(ThreadCountUpDown);
            generalTab.Controls.Add(generalLabel1);
            generalTab.Controls.Add(generalTextBox1);
            generalTab.Controls.Add(generalTextBox2);
            generalTab.Controls.Add(generalTextBox3);
            generalTab.Controls.Add(numericTextBox);
            generalTab.Controls.Add(proxyTypeCombo);
            generalTab.Controls.Add(forumLinkLabel);
            generalTab.Controls.Add(generalLabel2);
            generalTab.Controls.Add(generalLabel3);
            generalTab.Controls.Add(generalLabel4);
            generalTab.Controls.Add(generalLabel5);
            resources.ApplyResources(generalTab, StringTable.Get(51994));
            generalTab.Name = StringTable.Get(52014);
            generalTab.UseVisualStyleBackColor = true;
            // 
            // HelpButton
            // 
            resources.ApplyResources(helpButton, StringTable.Get(52034));
            helpButton.Name = StringTable.Get(52080);
            helpButton.UseVisualStyleBackColor = true;
            helpButton.Click += OnHelpLinkClicked;
            // 
            // ThreadCountUpDown
            // 
            resources.ApplyResources(ThreadCountUpDown, StringTable.Get(52126));
            ThreadCountUpDown.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
            ThreadCountUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            ThreadCountUpDown.Name = StringTable.Get(52186);
            ThreadCountUpDown.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // GeneralLabel1
            // 
            resources.ApplyResources(generalLabel1, StringTable.Get(52246));
            generalLabel1.Name = StringTable.Get(52300);
            // 
            // GeneralTextBox1
            // 
            resources.ApplyResources(generalTextBox1, StringTable.Get(52354));
            generalTextBox1.Name = StringTable.Get(52390);
            // 
            // GeneralTextBox2
            // 
            resources.ApplyResources(generalTextBox2, StringTable.Get(52426));
            generalTextBox2.Name = StringTable.Get(52454);
            // 
            // GeneralTextBox3
            // 
            resources.ApplyResources(generalTextBox3, StringTable.Get(52482));
            generalTextBox3.Name = StringTable.Get(52516);
            // 
            // NumericTextBox
            // 
            resources.ApplyResources(numericTextBox, StringTable.Get(52550));
            numericTextBox.Name = StringTable.Get(52578);
            numericTextBox.Validating += ValidateNumericField;
            // 
            // ProxyTypeCombo
            // 
            proxyTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            proxyTypeCombo.FormattingEnabled = true;
            resources.ApplyResources(proxyTypeCombo, StringTable.Get(52606));
            proxyTypeCombo.Name = StringTable.Get(52626);
            proxyTypeCombo.SelectedIndexChanged += OnResetClick;
            // 
            // ForumLinkLabel
            // 
            forumLinkLabel.ActiveLinkColor = Color.FromArgb(17, 88, 206);
            resources.ApplyResources(forumLinkLabel, StringTable.Get(52646));
            forumLinkLabel.LinkColor = Color.FromArgb(17, 88, 206);
            forumLinkLabel.Name = StringTable.Get(52676);
            forumLinkLabel.TabStop = true;
            forumLinkLabel.UseCompatibleTextRendering = true;
            forumLinkLabel.LinkClicked += OnForumLinkClicked;
            // 
            // GeneralLabel2
            // 
            resources.ApplyResources(generalLabel2, StringTable.Get(52706));
            generalLabel2.Name = StringTable.Get(52732);
            // 
            // GeneralLabel3
            // 
            resources.ApplyResources(generalLabel3, StringTable.Get(52758));
            generalLabel3.Name = StringTable.Get(52784);
            // 
            // GeneralLabel4
            // 
            resources.ApplyResources(generalLabel4, StringTable.Get(52810));
            generalLabel4.Name = StringTable.Get(52834);
            // 
            // GeneralLabel5
            // 
            resources.ApplyResources(generalLabel5, StringTable.Get(52858));
            generalLabel5.Name = StringTable.Get(52876);
            // 
            // SettingsTab
            // 
            settingsTab.Controls.Add(settingsCheck1);
            settingsTab.Controls.Add(settingsCheck2);
            settingsTab.Controls.Add(ThemeCombo);
            settingsTab.Controls.Add(ThemeLabel);
            settingsTab.Controls.Add(settingsCheck3);
            settingsTab.Controls.Add(settingsCheck4);
            settingsTab.Controls.Add(settingsCheck5);
            settingsTab.Controls.Add(LanguageCombo);
            settingsTab.Controls.Add(settingsLabel1);
            settingsTab.Controls.Add(settingsLabel2);
            settingsTab.Controls.Add(settingsButton);
            settingsTab.Controls.Add(settingsCheck6);
            settingsTab.Controls.Add(ConfirmButton);
            settingsTab.Controls.Add(CancelButton);
            settingsTab.Controls.Add(settingsCheck7);
            settingsTab.Controls.Add(openLogsFolderButton);
            settingsTab.Controls.Add(settingsLabel3);
            settingsTab.Controls.Add(settingsLabel4);
            settingsTab.Controls.Add(LogLevelCombo);
            settingsTab.Controls.Add(logStatusLabel);
            settingsTab.Controls.Add(logEnabledCheckBox);
            settingsTab.Controls.Add(settingsCheck8);
            settingsTab.Controls.Add(settingsCheck9);
            settingsTab.Controls.Add(settingsCheck10);
            resources.ApplyResources(settingsTab, StringTable.Get(52894));
            settingsTab.Name = StringTable.Get(52920);
            settingsTab.UseVisualStyleBackColor = true;
            // 
            // SettingsCheck1
            // 
            resources.ApplyResources(settingsCheck1, StringTable.Get(52946));
            settingsCheck1.Name = StringTable.Get(53008);
            settingsCheck1.UseVisualStyleBackColor = true;
            // 
            // SettingsCheck2
            // 
            resources.ApplyResources(settingsCheck2, StringTable.Get(53070));
            settingsCheck2.Name = StringTable.Get(53112);
            settingsCheck2.UseVisualStyleBackColor = true;
            // 
            // ThemeCombo
            // 
            ThemeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            ThemeCombo.FormattingEnabled = true;
            resources.ApplyResources(ThemeCombo, StringTable.Get(53154));
            ThemeCombo.Name = StringTable.Get(53188);
            // 
            // ThemeLabel
            // 
            resources.ApplyResources(ThemeLabel, StringTable.Get(53222));
            ThemeLabel.Name = StringTable.Get(53256);
            // 
            // SettingsCheck3
            // 
            resources.ApplyResources(settingsCheck3, StringTable.Get(53290));
            settingsCheck3.Name = StringTable.Get(53308);
            settingsCheck3.UseVisualStyleBackColor = true;
            // 
            // SettingsCheck4
            // 
            resources.ApplyResources(settingsCheck4, StringTable.Get(53326));
            settingsCheck4.Name = StringTable.Get(53364);
            settingsCheck4.UseVisualStyleBackColor = true;
            // 
            // SettingsCheck5
            // 
            resources.ApplyResources(settingsCheck5, StringTable.Get(53402));
            settingsCheck5.Name = StringTable.Get(53424);
            settingsCheck5.UseVisualStyleBackColor = true;
            // 
            // LanguageCombo
            // 
            LanguageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(LanguageCombo, StringTable.Get(53446));
            LanguageCombo.FormattingEnabled = true;
            LanguageCombo.Name = StringTable.Get(53472);
            // 
            // SettingsLabel1
            // 
            resources.ApplyResources(settingsLabel1, StringTable.Get(53498));
            settingsLabel1.Name = StringTable.Get(53528);
            // 
            // SettingsLabel2
            // 
            settingsLabel2.BackColor = Color.Transparent;
            resources.ApplyResources(settingsLabel2, StringTable.Get(53558));
            settingsLabel2.Name = StringTable.Get(53590);
            // 
            // SettingsButton
            // 
            resources.ApplyResources(settingsButton, StringTable.Get(53622));
            settingsButton.Name = StringTable.Get(53656);
            settingsButton.UseVisualStyleBackColor = true;
            settingsButton.Click += RaiseSaved;
            // 
            // SettingsCheck6
            // 
            resources.ApplyResources(settingsCheck6, StringTable.Get(53690));
            settingsCheck6.Name = StringTable.Get(53732);
            settingsCheck6.UseVisualStyleBackColor = true;
            // 
            // ConfirmButton
            // 
            resources.ApplyResources(ConfirmButton, StringTable.Get(53774));
            ConfirmButton.Name = StringTable.Get(53814);
            ConfirmButton.UseVisualStyleBackColor = true;
            ConfirmButton.Click += OnReportLogClick;
            // 
            // CancelButton
            // 
            resources.ApplyResources(CancelButton, StringTable.Get(53854));
            CancelButton.Name = StringTable.Get(53890);
            CancelButton.UseVisualStyleBackColor = true;
            CancelButton.Click += LaunchCommonBinTool;
            // 
            // SettingsCheck7
            // 
            resources.ApplyResources(settingsCheck7, StringTable.Get(53926));
            settingsCheck7.Name = StringTable.Get(53984);
            settingsCheck7.UseVisualStyleBackColor = true;
            // 
            // OpenLogsFolderButton
            // 
            resources.ApplyResources(openLogsFolderButton, StringTable.Get(54042));
            openLogsFolderButton.Name = StringTable.Get(54078);
            openLogsFolderButton.UseVisualStyleBackColor = true;
            openLogsFolderButton.Click += OnOpenLogsFolderClick;
            // 
            // SettingsLabel3
            // 
            settingsLabel3.BackColor = Color.Transparent;
            resources.ApplyResources(settingsLabel3, StringTable.Get(54114));
            settingsLabel3.Name = StringTable.Get(54130);
            // 
            // SettingsLabel4
            // 
            settingsLabel4.BackColor = Color.Transparent;
            resources.ApplyResources(settingsLabel4, StringTable.Get(54146));
            settingsLabel4.Name = StringTable.Get(54178);
            // 
            // LogLevelCombo
            // 
            LogLevelCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            LogLevelCombo.FormattingEnabled = true;
            resources.ApplyResources(LogLevelCombo, StringTable.Get(54210));
            LogLevelCombo.Name = StringTable.Get(54236);
            // 
            // LogStatusLabel
            // 
            resources.ApplyResources(logStatusLabel, StringTable.Get(54262));
            logStatusLabel.Name = StringTable.Get(54292);
            // 
            // LogEnabledCheckBox
            // 
            resources.ApplyResources(logEnabledCheckBox, StringTable.Get(54322));
            logEnabledCheckBox.Checked = true;
            logEnabledCheckBox.CheckState = CheckState.Checked;
            logEnabledCheckBox.Name = StringTable.Get(54366);
            logEnabledCheckBox.UseVisualStyleBackColor = true;
            logEnabledCheckBox.CheckedChanged += OnLogLevelChanged;
            // 
            // SettingsCheck8
            // 
            resources.ApplyResources(settingsCheck8, StringTable.Get(54410));
            settingsCheck8.Name = StringTable.Get(54472);
            settingsCheck8.UseVisualStyleBackColor = true;
            // 
            // SettingsCheck9
            // 
            resources.ApplyResources(settingsCheck9, StringTable.Get(54534));
            settingsCheck9.Name = StringTable.Get(54578);
            settingsCheck9.UseVisualStyleBackColor = true;
            // 
            // SettingsCheck10
            // 
            resources.ApplyResources(settingsCheck10, StringTable.Get(54622));
            settingsCheck10.Name = StringTable.Get(54666);
            settingsCheck10.UseVisualStyleBackColor = true;
            // 
            // ExtraTab
            // 
            extraTab.Controls.Add(extraTextBox);
            extraTab.Controls.Add(extraLabel);
            extraTab.Controls.Add(extraCheck1);
            extraTab.Controls.Add(extraCheck2);
            extraTab.Controls.Add(extraCheck3);
            extraTab.Controls.Add(extraCheck4);
            extraTab.Controls.Add(extraCheck5);
            resources.ApplyResources(extraTab, StringTable.Get(54710));
            extraTab.Name = StringTable.Get(54728);
            extraTab.UseVisualStyleBackColor = true;
            // 
            // ExtraTextBox
            // 
            resources.ApplyResources(extraTextBox, StringTable.Get(54746));
            extraTextBox.Name = StringTable.Get(54768);
            // 
            // ExtraLabel
            // 
            resources.ApplyResources(extraLabel, StringTable.Get(54790));
            extraLabel.Name = StringTable.Get(54828);
            // 
            // ExtraCheck1
            // 
            resources.ApplyResources(extraCheck1, StringTable.Get(54866));
            extraCheck1.Checked = true;
            extraCheck1.CheckState = CheckState.Checked;
            extraCheck1.Name = StringTable.Get(54894);
            extraCheck1.UseVisualStyleBackColor = true;
            // 
            // ExtraCheck2
            // 
            resources.ApplyResources(extraCheck2, StringTable.Get(54922));
            extraCheck2.Name = StringTable.Get(54954);
            extraCheck2.UseVisualStyleBackColor = true;
            // 
            // ExtraCheck3
            // 
            resources.ApplyResources(extraCheck3, StringTable.Get(54986));
            extraCheck3.Name = StringTable.Get(55018);
            extraCheck3.UseVisualStyleBackColor = true;
            // 
            // ExtraCheck4
            // 
            resources.ApplyResources(extraCheck4, StringTable.Get(55050));
            extraCheck4.Checked = true;
            extraCheck4.CheckState = CheckState.Checked;
            extraCheck4.Name = StringTable.Get(55078);
            extraCheck4.UseVisualStyleBackColor = true;
            // 
            // ExtraCheck5
            // 
            resources.ApplyResources(extraCheck5, StringTable.Get(55106));
            extraCheck5.Checked = true;
            extraCheck5.CheckState = CheckState.Checked;
            extraCheck5.Name = StringTable.Get(55134);
            extraCheck5.UseVisualStyleBackColor = true;
            // 
            // PresetsTab
            // 
            presetsTab.Controls.Add(DateFormatCombo);
            presetsTab.Controls.Add(presetsLabel1);
            presetsTab.Controls.Add(AddButton);
            presetsTab.Controls.Add(RemoveButton);
            presetsTab.Controls.Add(ListHintLabel);
            presetsTab.Controls.Add(FirstHintLabel);
            presetsTab.Controls.Add(SecondHintLabel);
            presetsTab.Controls.Add(PresetListView);
            presetsTab.Controls.Add(ThirdHintLabel);
            presetsTab.Controls.Add(presetsLabel2);
            presetsTab.Controls.Add(separatorTextBox);
            presetsTab.Controls.Add(suffixTextBox);
            presetsTab.Controls.Add(presetsLabel3);
            presetsTab.Controls.Add(presetsCheck);
            presetsTab.Controls.Add(autoStartCheck);
            presetsTab.Controls.Add(confirmCheck);
            presetsTab.Controls.Add(presetsLabel4);
            presetsTab.Controls.Add(presetsLabel5);
            presetsTab.Controls.Add(PresetCombo);
            presetsTab.Controls.Add(presetsLabel6);
            presetsTab.Controls.Add(presetsLabel7);
            presetsTab.Controls.Add(presetsLabel8);
            resources.ApplyResources(presetsTab, StringTable.Get(55162));
            presetsTab.Name = StringTable.Get(55188);
            presetsTab.UseVisualStyleBackColor = true;
            // 
            // DateFormatCombo
            // 
            DateFormatCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            DateFormatCombo.FormattingEnabled = true;
            resources.ApplyResources(DateFormatCombo, StringTable.Get(55214));
            DateFormatCombo.Name = StringTable.Get(55248);
            DateFormatCombo.SelectedIndexChanged += OnRefreshClicked;
            // 
            // PresetsLabel1
            // 
            resources.ApplyResources(presetsLabel1, StringTable.Get(55282));
            presetsLabel1.Name = StringTable.Get(55312);
            // 
            // AddButton
            // 
            AddButton.AlternateState = false;
            AddButton.BackColor = Color.White;
            AddButton.DrawFocusOnPressed = true;
            AddButton.Highlighted = false;
            AddButton.HoverColor = Color.Empty;
            AddButton.ImageSize = new Size(25, 22);
            resources.ApplyResources(AddButton, StringTable.Get(55342));
            AddButton.Name = StringTable.Get(55362);
            AddButton.TextHighlightColor = Color.Empty;
            AddButton.Click += OnReorderItems;
            // 
            // RemoveButton
            // 
            RemoveButton.AlternateState = false;
            RemoveButton.BackColor = Color.White;
            RemoveButton.DrawFocusOnPressed = true;
            RemoveButton.Highlighted = false;
            RemoveButton.HoverColor = Color.Empty;
            RemoveButton.ImageSize = new Size(25, 22);
            resources.ApplyResources(RemoveButton, StringTable.Get(55382));
            RemoveButton.Name = StringTable.Get(55398);
            RemoveButton.TextHighlightColor = Color.Empty;
            RemoveButton.Click += OnMoveItemClick;
            // 
            // ListHintLabel
            // 
            ListHintLabel.BackColor = Color.FromArgb(226, 227, 234);
            resources.ApplyResources(ListHintLabel, StringTable.Get(55414));
            ListHintLabel.Name = StringTable.Get(55446);
            // 
            // FirstHintLabel
            // 
            FirstHintLabel.BackColor = Color.FromArgb(226, 227, 234);
            resources.ApplyResources(FirstHintLabel, StringTable.Get(55478));
            FirstHintLabel.Name = StringTable.Get(55508);
            // 
            // SecondHintLabel
            // 
            SecondHintLabel.BackColor = Color.FromArgb(227, 233, 239);
            resources.ApplyResources(SecondHintLabel, StringTable.Get(55538));
            SecondHintLabel.Name = StringTable.Get(55568);
            // 
            // PresetListView
            // 
            PresetListView.CheckBoxes = true;
            PresetListView.Columns.AddRange(new ColumnHeader[] { presetColumnHeader });
            resources.ApplyResources(PresetListView, StringTable.Get(55598));
            PresetListView.HeaderStyle = ColumnHeaderStyle.None;
            PresetListView.Name = StringTable.Get(55834);
            PresetListView.ShowGroups = false;
            PresetListView.UseCompatibleStateImageBehavior = false;
            PresetListView.View = View.Details;
            PresetListView.ItemChecked += HandleItemChecked;
            // 
            // PresetColumnHeader
            // 
            resources.ApplyResources(presetColumnHeader, StringTable.Get(55856));
            // 
            // ThirdHintLabel
            // 
            ThirdHintLabel.BackColor = Color.FromArgb(171, 173, 179);
            resources.ApplyResources(ThirdHintLabel, StringTable.Get(55886));
            ThirdHintLabel.Name = StringTable.Get(55912);
            // 
            // PresetsLabel2
            // 
            presetsLabel2.BackColor = Color.Transparent;
            presetsLabel2.ForeColor = SystemColors.GrayText;
            resources.ApplyResources(presetsLabel2, StringTable.Get(55938));
            presetsLabel2.Name = StringTable.Get(55954);
            // 
            // SeparatorTextBox
            // 
            resources.ApplyResources(separatorTextBox, StringTable.Get(55970));
            separatorTextBox.Name = StringTable.Get(56004);
            separatorTextBox.TextChanged += OnRefreshRequested;
            // 
            // SuffixTextBox
            // 
            resources.ApplyResources(suffixTextBox, StringTable.Get(56038));
            suffixTextBox.Name = StringTable.Get(56070);
            suffixTextBox.TextChanged += OnRefreshRequested;
            // 
            // PresetsLabel3
            // 
            resources.ApplyResources(presetsLabel3, StringTable.Get(56102));
            presetsLabel3.Name = StringTable.Get(56118);
            // 
            // PresetsCheck
            // 
            resources.ApplyResources(presetsCheck, StringTable.Get(56134));
            presetsCheck.Name = StringTable.Get(56172);
            presetsCheck.UseVisualStyleBackColor = true;
            presetsCheck.CheckedChanged += OnRefreshRequested;
            // 
            // AutoStartCheck
            // 
            resources.ApplyResources(autoStartCheck, StringTable.Get(56210));
            autoStartCheck.Name = StringTable.Get(56250);
            autoStartCheck.UseVisualStyleBackColor = true;
            // 
            // ConfirmCheck
            // 
            resources.ApplyResources(confirmCheck, StringTable.Get(56290));
            confirmCheck.Name = StringTable.Get(56326);
            confirmCheck.UseVisualStyleBackColor = true;
            // 
            // PresetsLabel4
            // 
            resources.ApplyResources(presetsLabel4, StringTable.Get(56362));
            presetsLabel4.Name = StringTable.Get(56388);
            // 
            // PresetsLabel5
            // 
            resources.ApplyResources(presetsLabel5, StringTable.Get(56414));
            presetsLabel5.Name = StringTable.Get(56460);
            // 
            // PresetCombo
            // 
            PresetCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            PresetCombo.FormattingEnabled = true;
            resources.ApplyResources(PresetCombo, StringTable.Get(56506));
            PresetCombo.Name = StringTable.Get(56546);
            PresetCombo.SelectedIndexChanged += OnRefreshRequested;
            // 
            // PresetsLabel6
            // 
            resources.ApplyResources(presetsLabel6, StringTable.Get(56586));
            presetsLabel6.Name = StringTable.Get(56622);
            // 
            // PresetsLabel7
            // 
            resources.ApplyResources(presetsLabel7, StringTable.Get(56658));
            presetsLabel7.Name = StringTable.Get(56692);
            // 
            // PresetsLabel8
            // 
            resources.ApplyResources(presetsLabel8, StringTable.Get(56726));
            presetsLabel8.Name = StringTable.Get(56766);
            // 
            // OutputTab
            // 
            outputTab.Controls.Add(outputCheck1);
            outputTab.Controls.Add(outputCheck2);
            outputTab.Controls.Add(outputCheck3);
            outputTab.Controls.Add(CodecCombo);
            outputTab.Controls.Add(BufferSizeUpDown);
            outputTab.Controls.Add(BufferEnabledCheck);
            outputTab.Controls.Add(useDefaultName);
            outputTab.Controls.Add(outputCheck4);
            outputTab.Controls.Add(QualityCombo);
            outputTab.Controls.Add(keepOpenCheck);
            outputTab.Controls.Add(outputCheck5);
            outputTab.Controls.Add(outputFolderBox);
            outputTab.Controls.Add(outputFolderLabel);
            outputTab.Controls.Add(notifyCheck);
            outputTab.Controls.Add(outputCheck6);
            outputTab.Controls.Add(outputLabel1);
            outputTab.Controls.Add(outputLabel2);
            outputTab.Controls.Add(browseSplitButton);
            resources.ApplyResources(outputTab, StringTable.Get(56806));
            outputTab.Name = StringTable.Get(56828);
            outputTab.UseVisualStyleBackColor = true;
            // 
            // OutputCheck1
            // 
            resources.ApplyResources(outputCheck1, StringTable.Get(56850));
            outputCheck1.Name = StringTable.Get(56878);
            outputCheck1.UseVisualStyleBackColor = true;
            // 
            // OutputCheck2
            // 
            resources.ApplyResources(outputCheck2, StringTable.Get(56906));
            outputCheck2.Name = StringTable.Get(56950);
            outputCheck2.UseVisualStyleBackColor = true;
            // 
            // OutputCheck3
            // 
            resources.ApplyResources(outputCheck3, StringTable.Get(56994));
            outputCheck3.Name = StringTable.Get(57050);
            outputCheck3.UseVisualStyleBackColor = true;
            // 
            // CodecCombo
            // 
            CodecCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(CodecCombo, StringTable.Get(57106));
            CodecCombo.FormattingEnabled = true;
            CodecCombo.Name = StringTable.Get(57148);
            CodecCombo.SelectedIndexChanged += OnPresetChanged;
            // 
            // BufferSizeUpDown
            // 
            resources.ApplyResources(BufferSizeUpDown, StringTable.Get(57190));
            BufferSizeUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            BufferSizeUpDown.Name = StringTable.Get(57224);
            BufferSizeUpDown.Value = new decimal(new int[] { 64, 0, 0, 0 });
            // 
            // BufferEnabledCheck
            // 
            resources.ApplyResources(BufferEnabledCheck, StringTable.Get(57258));
            BufferEnabledCheck.Name = StringTable.Get(57296);
            BufferEnabledCheck.UseVisualStyleBackColor = true;
            BufferEnabledCheck.CheckedChanged += OnLimitCheckChanged;
            // 
            // UseDefaultName
            // 
            resources.ApplyResources(useDefaultName, StringTable.Get(57334));
            useDefaultName.Name = StringTable.Get(57362);
            useDefaultName.UseVisualStyleBackColor = true;
            // 
            // OutputCheck4
            // 
            resources.ApplyResources(outputCheck4, StringTable.Get(57390));
            outputCheck4.Name = StringTable.Get(57426);
            outputCheck4.UseVisualStyleBackColor = true;
            // 
            // QualityCombo
            // 
            QualityCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(QualityCombo, StringTable.Get(57462));
            QualityCombo.FormattingEnabled = true;
            QualityCombo.Name = StringTable.Get(57520);
            QualityCombo.SelectedIndexChanged += OnFormatChanged;
            // 
            // KeepOpenCheck
            // 
            resources.ApplyResources(keepOpenCheck, StringTable.Get(57578));
            keepOpenCheck.Name = StringTable.Get(57614);
            keepOpenCheck.UseVisualStyleBackColor = true;
            keepOpenCheck.CheckedChanged += OnExclusiveCheckChanged;
            // 
            // OutputCheck5
            // 
            resources.ApplyResources(outputCheck5, StringTable.Get(57650));
            outputCheck5.Name = StringTable.Get(57704);
            outputCheck5.UseVisualStyleBackColor = true;
            // 
            // OutputFolderBox
            // 
            resources.ApplyResources(outputFolderBox, StringTable.Get(57758));
            outputFolderBox.Name = StringTable.Get(57792);
            // 
            // OutputFolderLabel
            // 
            resources.ApplyResources(outputFolderLabel, StringTable.Get(57826));
            outputFolderLabel.Name = StringTable.Get(57864);
            // 
            // NotifyCheck
            // 
            resources.ApplyResources(notifyCheck, StringTable.Get(57902));
            notifyCheck.Name = StringTable.Get(57952);
            notifyCheck.UseVisualStyleBackColor = true;
            notifyCheck.CheckedChanged += OnKeepOpenCheckChanged;
            // 
            // OutputCheck6
            // 
            resources.ApplyResources(outputCheck6, StringTable.Get(58002));
            outputCheck6.Name = StringTable.Get(58034);
            outputCheck6.UseVisualStyleBackColor = true;
            // 
            // OutputLabel1
            // 
            outputLabel1.BackColor = Color.Transparent;
            outputLabel1.ForeColor = SystemColors.GrayText;
            resources.ApplyResources(outputLabel1, StringTable.Get(58066));
            outputLabel1.Name = StringTable.Get(58098);
            // 
            // OutputLabel2
            // 
            resources.ApplyResources(outputLabel2, StringTable.Get(58130));
            outputLabel2.Name = StringTable.Get(58172);
            // 
            // BrowseSplitButton
            // 
            resources.ApplyResources(browseSplitButton, StringTable.Get(58214));
            browseSplitButton.ContextMenuStrip = folderMenuStrip;
            browseSplitButton.Name = StringTable.Get(58242);
            browseSplitButton.SplitMenuStrip = folderMenuStrip;
            browseSplitButton.UseVisualStyleBackColor = true;
            browseSplitButton.Click += OnBrowseClick;
            // 
            // DownloadTab
            // 
            downloadTab.BackColor = Color.White;
            downloadTab.Controls.Add(downloadCheck1);
            downloadTab.Controls.Add(downloadCheck2);
            downloadTab.Controls.Add(downloadCheck3);
            downloadTab.Controls.Add(downloadCheck4);
            downloadTab.Controls.Add(downloadCheck5);
            downloadTab.Controls.Add(downloadCheck6);
            downloadTab.Controls.Add(TimeoutUpDown);
            downloadTab.Controls.Add(TimeoutLabel);
            downloadTab.Controls.Add(downloadCheck7);
            downloadTab.Controls.Add(downloadCheck8);
            downloadTab.Controls.Add(downloadCheck9);
            downloadTab.Controls.Add(downloadCheck10);
            downloadTab.Controls.Add(FirstOptionCheck);
            downloadTab.Controls.Add(secondOptionCheck);
            downloadTab.Controls.Add(hardwareCheck);
            downloadTab.Controls.Add(downloadCheck11);
            resources.ApplyResources(downloadTab, StringTable.Get(58270));
            downloadTab.Name = StringTable.Get(58294);
            downloadTab.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck1
            // 
            resources.ApplyResources(downloadCheck1, StringTable.Get(58318));
            downloadCheck1.Name = StringTable.Get(58352);
            downloadCheck1.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck2
            // 
            resources.ApplyResources(downloadCheck2, StringTable.Get(58386));
            downloadCheck2.Name = StringTable.Get(58442);
            downloadCheck2.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck3
            // 
            resources.ApplyResources(downloadCheck3, StringTable.Get(58498));
            downloadCheck3.Name = StringTable.Get(58524);
            downloadCheck3.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck4
            // 
            resources.ApplyResources(downloadCheck4, StringTable.Get(58550));
            downloadCheck4.Name = StringTable.Get(58592);
            downloadCheck4.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck5
            // 
            resources.ApplyResources(downloadCheck5, StringTable.Get(58634));
            downloadCheck5.Name = StringTable.Get(58690);
            downloadCheck5.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck6
            // 
            resources.ApplyResources(downloadCheck6, StringTable.Get(58746));
            downloadCheck6.Name = StringTable.Get(58784);
            downloadCheck6.UseVisualStyleBackColor = true;
            // 
            // TimeoutUpDown
            // 
            resources.ApplyResources(TimeoutUpDown, StringTable.Get(58822));
            TimeoutUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            TimeoutUpDown.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
            TimeoutUpDown.Name = StringTable.Get(58880);
            TimeoutUpDown.Value = new decimal(new int[] { 3000, 0, 0, 0 });
            // 
            // TimeoutLabel
            // 
            resources.ApplyResources(TimeoutLabel, StringTable.Get(58938));
            TimeoutLabel.Name = StringTable.Get(58996);
            // 
            // DownloadCheck7
            // 
            resources.ApplyResources(downloadCheck7, StringTable.Get(59054));
            downloadCheck7.Name = StringTable.Get(59124);
            downloadCheck7.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck8
            // 
            resources.ApplyResources(downloadCheck8, StringTable.Get(59194));
            downloadCheck8.Name = StringTable.Get(59228);
            downloadCheck8.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck9
            // 
            resources.ApplyResources(downloadCheck9, StringTable.Get(59262));
            downloadCheck9.Name = StringTable.Get(59338);
            downloadCheck9.UseVisualStyleBackColor = true;
            // 
            // DownloadCheck10
            // 
            resources.ApplyResources(downloadCheck10, StringTable.Get(59414));
            downloadCheck10.Name = StringTable.Get(59476);
            downloadCheck10.UseVisualStyleBackColor = true;
            // 
            // FirstOptionCheck
            // 
            resources.ApplyResources(FirstOptionCheck, StringTable.Get(59538));
            FirstOptionCheck.Checked = true;
            FirstOptionCheck.CheckState = CheckState.Checked;
            FirstOptionCheck.Name = StringTable.Get(59562);
            FirstOptionCheck.UseVisualStyleBackColor = true;
            FirstOptionCheck.Click += OnSubOptionChanged;
            // 
            // SecondOptionCheck
            // 
            resources.ApplyResources(secondOptionCheck, StringTable.Get(59586));
            secondOptionCheck.Checked = true;
            secondOptionCheck.CheckState = CheckState.Checked;
            secondOptionCheck.Name = StringTable.Get(59600);
            secondOptionCheck.UseVisualStyleBackColor = true;
            secondOptionCheck.Click += OnSubOptionChanged;
            // 
            // HardwareCheck
            // 
            resources.ApplyResources(hardwareCheck, StringTable.Get(59614));
            hardwareCheck.Name = StringTable.Get(59666);
            hardwareCheck.UseVisualStyleBackColor = true;
            hardwareCheck.Click += OnHardwareCheckChanged;
            // 
            // DownloadCheck11
            // 
            resources.ApplyResources(downloadCheck11, StringTable.Get(59718));
            downloadCheck11.Name = StringTable.Get(59760);
            downloadCheck11.UseVisualStyleBackColor = true;
            // 
            // SystemTab
            // 
            systemTab.BackColor = Color.White;
            systemTab.Controls.Add(PriorityUpDown);
            systemTab.Controls.Add(systemLabel1);
            systemTab.Controls.Add(systemPanel);
            systemTab.Controls.Add(activateButton);
            systemTab.Controls.Add(customFolderTextBox);
            systemTab.Controls.Add(systemLabel2);
            systemTab.Controls.Add(systemLinkLabel);
            systemTab.Controls.Add(systemLabel3);
            resources.ApplyResources(systemTab, StringTable.Get(59802));
            systemTab.Name = StringTable.Get(59836);
            systemTab.UseVisualStyleBackColor = true;
            // 
            // PriorityUpDown
            // 
            resources.ApplyResources(PriorityUpDown, StringTable.Get(59870));
            PriorityUpDown.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            PriorityUpDown.Name = StringTable.Get(59906);
            PriorityUpDown.Value = new decimal(new int[] { 500, 0, 0, 0 });
            // 
            // SystemLabel1
            // 
            resources.ApplyResources(systemLabel1, StringTable.Get(59942));
            systemLabel1.Name = StringTable.Get(59978);
            // 
            // SystemPanel
            // 
            systemPanel.Controls.Add(updateCheckCombo);
            systemPanel.Controls.Add(updateCheckLabel);
            systemPanel.Controls.Add(delayCheck);
            systemPanel.Controls.Add(panelHintLabel);
            systemPanel.Controls.Add(accelerateEncodingCheckBox);
            systemPanel.Controls.Add(gpuIconPictureBox);
            systemPanel.Controls.Add(gpuHintLinkLabel);
            systemPanel.Controls.Add(activationPictureBox);
            systemPanel.Controls.Add(RetryCountUpDown);
            systemPanel.Controls.Add(RetryCountLabel);
            resources.ApplyResources(systemPanel, StringTable.Get(60014));
            systemPanel.Name = StringTable.Get(60048);
            // 
            // UpdateCheckCombo
            // 
            updateCheckCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(updateCheckCombo, StringTable.Get(60082));
            updateCheckCombo.FormattingEnabled = true;
            updateCheckCombo.Name = StringTable.Get(60106);
            updateCheckCombo.SelectedIndexChanged += OnIdleClick;
            // 
            // UpdateCheckLabel
            // 
            resources.ApplyResources(updateCheckLabel, StringTable.Get(60130));
            updateCheckLabel.Name = StringTable.Get(60154);
            // 
            // DelayCheck
            // 
            resources.ApplyResources(delayCheck, StringTable.Get(60178));
            delayCheck.Checked = true;
            delayCheck.CheckState = CheckState.Checked;
            delayCheck.Name = StringTable.Get(60220);
            delayCheck.UseVisualStyleBackColor = true;
            delayCheck.CheckedChanged += OnDelayCheckChanged;
            // 
            // PanelHintLabel
            // 
            panelHintLabel.BackColor = Color.Transparent;
            panelHintLabel.ForeColor = SystemColors.GrayText;
            resources.ApplyResources(panelHintLabel, StringTable.Get(60262));
            panelHintLabel.Name = StringTable.Get(60278);
            // 
            // AccelerateEncodingCheckBox
            // 
            resources.ApplyResources(accelerateEncodingCheckBox, StringTable.Get(60294));
            accelerateEncodingCheckBox.Checked = true;
            accelerateEncodingCheckBox.CheckState = CheckState.Checked;
            accelerateEncodingCheckBox.Name = StringTable.Get(60340);
            accelerateEncodingCheckBox.UseVisualStyleBackColor = true;
            // 
            // GpuIconPictureBox
            // 
            resources.ApplyResources(gpuIconPictureBox, StringTable.Get(60386));
            gpuIconPictureBox.Cursor = Cursors.Hand;
            gpuIconPictureBox.Name = StringTable.Get(60420);
            gpuIconPictureBox.TabStop = false;
            gpuIconPictureBox.Click += OnAboutGpuClick;
            // 
            // GpuHintLinkLabel
            // 
            gpuHintLinkLabel.ActiveLinkColor = Color.FromArgb(17, 88, 206);
            resources.ApplyResources(gpuHintLinkLabel, StringTable.Get(60454));
            gpuHintLinkLabel.LinkColor = Color.FromArgb(17, 88, 206);
            gpuHintLinkLabel.Name = StringTable.Get(60476);
            gpuHintLinkLabel.TabStop = true;
            gpuHintLinkLabel.LinkClicked += OnActivateRunningInstanceClick;
            // 
            // ActivationPictureBox
            // 
            resources.ApplyResources(activationPictureBox, StringTable.Get(60498));
            activationPictureBox.Name = StringTable.Get(60542);
            activationPictureBox.TabStop = false;
            // 
            // RetryCountUpDown
            // 
            resources.ApplyResources(RetryCountUpDown, StringTable.Get(60586));
            RetryCountUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            RetryCountUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            RetryCountUpDown.Name = StringTable.Get(60634);
            RetryCountUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            RetryCountUpDown.ValueChanged += OnSpareClick;
            // 
            // RetryCountLabel
            // 
            resources.ApplyResources(RetryCountLabel, StringTable.Get(60682));
            RetryCountLabel.Name = StringTable.Get(60730);
            // 
            // ActivateButton
            // 
            resources.ApplyResources(activateButton, StringTable.Get(60778));
            activateButton.Name = StringTable.Get(60826);
            activateButton.UseVisualStyleBackColor = true;
            activateButton.Click += OnActivateClick;
            // 
            // CustomFolderTextBox
            // 
            resources.ApplyResources(customFolderTextBox, StringTable.Get(60874));
            customFolderTextBox.Name = StringTable.Get(60914);
            // 
            // SystemLabel2
            // 
            resources.ApplyResources(systemLabel2, StringTable.Get(60954));
            systemLabel2.BackColor = Color.White;
            systemLabel2.Name = StringTable.Get(60984);
            // 
            // SystemLinkLabel
            // 
            systemLinkLabel.ActiveLinkColor = Color.FromArgb(17, 88, 206);
            resources.ApplyResources(systemLinkLabel, StringTable.Get(61014));
            systemLinkLabel.LinkColor = Color.FromArgb(17, 88, 206);
            systemLinkLabel.Name = StringTable.Get(61056);
            systemLinkLabel.TabStop = true;
            systemLinkLabel.LinkClicked += OnLinkClicked;
            // 
            // SystemLabel3
            // 
            resources.ApplyResources(systemLabel3, StringTable.Get(61098));
            systemLabel3.Name = StringTable.Get(61160);
            // 
            // OptionsTabControl
            // 
            resources.ApplyResources(optionsTabControl, StringTable.Get(61222));
            optionsTabControl.Controls.Add(systemTab);
            optionsTabControl.Controls.Add(downloadTab);
            optionsTabControl.Controls.Add(outputTab);
            optionsTabControl.Controls.Add(presetsTab);
            optionsTabControl.Controls.Add(extraTab);
            optionsTabControl.Controls.Add(settingsTab);
            optionsTabControl.Controls.Add(generalTab);
            optionsTabControl.Controls.Add(advancedTab);
            optionsTabControl.HotTrack = true;
            optionsTabControl.Name = StringTable.Get(61246);
            optionsTabControl.SelectedIndex = 0;
            // 
            // AdvancedTab
            // 
            advancedTab.Controls.Add(cookiePolicyCombo);
            advancedTab.Controls.Add(VerboseCheck);
            advancedTab.Controls.Add(videoSiteCombo);
            advancedTab.Controls.Add(advancedLabel1);
            advancedTab.Controls.Add(advancedTextBox);
            advancedTab.Controls.Add(templateTextBox);
            advancedTab.Controls.Add(advancedLabel2);
            advancedTab.Controls.Add(advancedLabel3);
            resources.ApplyResources(advancedTab, StringTable.Get(61270));
            advancedTab.Name = StringTable.Get(61294);
            advancedTab.UseVisualStyleBackColor = true;
            // 
            // CookiePolicyCombo
            // 
            cookiePolicyCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            cookiePolicyCombo.FormattingEnabled = true;
            resources.ApplyResources(cookiePolicyCombo, StringTable.Get(61318));
            cookiePolicyCombo.Name = StringTable.Get(61344);
            // 
            // VerboseCheck
            // 
            resources.ApplyResources(VerboseCheck, StringTable.Get(61370));
            VerboseCheck.Name = StringTable.Get(61400);
            VerboseCheck.UseVisualStyleBackColor = true;
            // 
            // VideoSiteCombo
            // 
            videoSiteCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            videoSiteCombo.FormattingEnabled = true;
            resources.ApplyResources(videoSiteCombo, StringTable.Get(61430));
            videoSiteCombo.Name = StringTable.Get(61456);
            // 
            // AdvancedLabel1
            // 
            resources.ApplyResources(advancedLabel1, StringTable.Get(61482));
            advancedLabel1.Name = StringTable.Get(61518);
            // 
            // AdvancedTextBox
            // 
            resources.ApplyResources(advancedTextBox, StringTable.Get(61554));
            advancedTextBox.Name = StringTable.Get(61590);
            // 
            // TemplateTextBox
            // 
            resources.ApplyResources(templateTextBox, StringTable.Get(61626));
            templateTextBox.Name = StringTable.Get(61666);
            // 
            // AdvancedLabel2
            // 
            resources.ApplyResources(advancedLabel2, StringTable.Get(61706));
            advancedLabel2.Name = StringTable.Get(61742);
            // 
            // AdvancedLabel3
            // 
            resources.ApplyResources(advancedLabel3, StringTable.Get(61778));
            advancedLabel3.Name = StringTable.Get(61812);
            // 
            // OptionsForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, StringTable.Get(61846));
            AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = closeButton;
            Controls.Add(PrimaryIconButton);
            Controls.Add(websiteLinkLabel);
            Controls.Add(infoLabel);
            Controls.Add(closeButton);
            Controls.Add(okButton);
            Controls.Add(optionsTabControl);
            KeyPreview = true;
            MinimizeBox = false;
            Name = StringTable.Get(61860);
            ShowInTaskbar = false;
            Activated += OnPlaceholderClick;
            FormClosing += OnClosingCleanup;
            Load += OnLoadSettings;
            Shown += OnTabSelectedChanged;
            KeyUp += OnShortcutKeyDown;
            folderMenuStrip.ResumeLayout(false);
            generalTab.ResumeLayout(false);
            generalTab.PerformLayout();
            ((ISupportInitialize)(ThreadCountUpDown)).EndInit();
            settingsTab.ResumeLayout(false);
            settingsTab.PerformLayout();
            extraTab.ResumeLayout(false);
            extraTab.PerformLayout();
            presetsTab.ResumeLayout(false);
            presetsTab.PerformLayout();
            outputTab.ResumeLayout(false);
            outputTab.PerformLayout();
            ((ISupportInitialize)(BufferSizeUpDown)).EndInit();
            downloadTab.ResumeLayout(false);
            downloadTab.PerformLayout();
            ((ISupportInitialize)(TimeoutUpDown)).EndInit();
            systemTab.ResumeLayout(false);
            systemTab.PerformLayout();
            ((ISupportInitialize)(PriorityUpDown)).EndInit();
            systemPanel.ResumeLayout(false);
            systemPanel.PerformLayout();
            ((ISupportInitialize)(gpuIconPictureBox)).EndInit();
            ((ISupportInitialize)(activationPictureBox)).EndInit();
            ((ISupportInitialize)(RetryCountUpDown)).EndInit();
            optionsTabControl.ResumeLayout(false);
            advancedTab.ResumeLayout(false);
            advancedTab.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
