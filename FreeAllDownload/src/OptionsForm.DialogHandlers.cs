/*
 * Builds a preview file name from the naming controls and handles the options dialog's buttons,
 * links, menu items and field events. MakeName joins the suffix text, the checked name parts and
 * the separator text with the selected preset's value. Other handlers read or write settings
 * through provider, start helper executables or URLs, and run the saved and reload callbacks.
 * OnOkClick and OnCancelClick close the dialog by setting DialogResult, and OK is set only once
 * the output folder has been checked. The handlers share the form's controls, provider,
 * savedLanguageIndex and logLevel.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;
using TagAdapter;
using Res = AlnoZa.Controls.Languages.OptionsForm;

// ReSharper disable LocalizableElement

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        /// <summary>
        /// Returns an empty string when no preset is selected (index -1) or the index is out of
        /// range. Otherwise it walks PresetListView in its item order, so reordering items reorders
        /// the name parts.
        /// </summary>
        public string MakeName(string title, bool addExtension)
        {
            string str;
            if (PresetCombo.SelectedIndex < 0 || PresetCombo.SelectedIndex >= PresetCombo.Items.Count)
                return string.Empty;
            else
            {
                // The preset's Value is the joiner placed between parts, not a name part itself.
                str = ((NamedStr) PresetCombo.SelectedItem).Value;

                string oldValue1 = suffixTextBox.Text;
                foreach (ListViewItem item in PresetListView.Items)
                {
                    if (item != null && item.Checked)
                    {
                        // The joiner is appended before the switch, so a checked part that adds
                        // nothing, such as an empty title or an unknown tag, still leaves a
                        // trailing joiner. Example: suffix "pre", joiner "_", Numbering then Title
                        // "Clip" gives "pre_{№}_Clip".
                        if (!string.IsNullOrEmpty(oldValue1))
                            oldValue1 = string.Concat(oldValue1, str);
                        switch ((NamePart) item.Tag)
                        {
                            case NamePart.Numbering:
                                // Numbering, author and resolution are added as literal
                                // placeholder tokens, not real values.
                                oldValue1 = string.Concat(oldValue1, "{№}");
                                break;
                            case NamePart.Author:
                                oldValue1 = string.Concat(oldValue1, "{Автор}");
                                break;
                            case NamePart.Title:
                                {
                                    if (string.IsNullOrEmpty(title))
                                        break;
                                    oldValue1 = string.Concat(oldValue1, title);
                                    break;
                                }
                            case NamePart.UploadDate:
                                {
                                    try
                                    {
                                        // A fixed sample date stands in for the upload date. If
                                        // the chosen format string is invalid, ToString throws
                                        // FormatException and the catch falls back to
                                        // Main.DEFAULT_DATE_FORMAT. A null selection uses the
                                        // general format and does not throw.
                                        oldValue1 = string.Concat(oldValue1, new DateTime(2000, 1, 1).ToString((string) DateFormatCombo.SelectedItem));
                                    }
                                    catch (Exception exception)
                                    {
                                        oldValue1 = string.Concat(oldValue1, new DateTime(2000, 1, 1).ToString(Main.DEFAULT_DATE_FORMAT));
                                    }

                                    break;
                                }
                            case NamePart.DownloadDate:
                                {
                                    try
                                    {
                                        // The download date uses the current time, so the preview
                                        // changes between calls.
                                        oldValue1 = string.Concat(oldValue1, DateTime.Now.ToString((string) DateFormatCombo.SelectedItem));
                                    }
                                    catch (Exception exception1)
                                    {
                                        oldValue1 = string.Concat(oldValue1, DateTime.Now.ToString(Main.DEFAULT_DATE_FORMAT));
                                    }

                                    break;
                                }
                            case NamePart.ResolutionStandard:
                                oldValue1 = string.Concat(oldValue1, "{Качество}");
                                break;
                            default:
                                // Unrecognised tags are skipped, but the joiner added above stays.
                                continue;
                        }
                    }
                }

                // The separator text is added last, after the joiner. Continuing the example,
                // separator "x" gives "pre_{№}_Clip_x".
                if (!string.IsNullOrEmpty(separatorTextBox.Text))
                {
                    if (!string.IsNullOrEmpty(oldValue1))
                        oldValue1 = string.Concat(oldValue1, str);
                    oldValue1 = string.Concat(oldValue1, separatorTextBox.Text);
                }

                // If nothing was built, the title alone is used. A null title gives an empty name.
                if (string.IsNullOrEmpty(oldValue1))
                    oldValue1 = title ?? string.Empty;

                // One string-table entry is replaced by another across the whole result, including
                // the title and the separator text.
                return oldValue1.Replace(StringTable.Get(50530), StringTable.Get(50536));
            }
        }

        private void OnLanguageItemClick(object e, EventArgs m)
        {
            SetCulture(((Language) ((ToolStripItem) e).Tag).CultureInfoName);
        }

        private void OnTabSelectedChanged(object e, EventArgs m)
        {
            // Each tab change clears the custom folder field, resets the info label, and redirects
            // the selection to whatever GetNecessaryTabPage returns.
            customFolderTextBox.Text = "";
            infoLabel.Text = provider.getString(Defs.PN.AppTitleWithVersion.ToString());
            optionsTabControl.SelectedTab = GetNecessaryTabPage();
            if (optionsTabControl.SelectedTab.Equals(outputTab))
            {
                outputFolderBox.Refresh();
            }
            else if (optionsTabControl.SelectedTab.Equals(advancedTab))
            {
                templateTextBox.Refresh();
            }

            optionsTabControl.Refresh();
        }

        private void OnShortcutKeyDown(object e, KeyEventArgs m)
        {
        }

        private void OnClosingCleanup(object e, FormClosingEventArgs m)
        {
        }

        private void LaunchCommonBinTool(object e, EventArgs m)
        {
            // Nothing happens when the executable is missing from the shared bin folder.
            string str = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, "PlayerSetup.exe");
            if (File.Exists(str))
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(str);
                Process.Start(processStartInfo);
            }
        }

        private void OnReportLogClick(object e, EventArgs m)
        {
            Functions.RunLogReport();
        }

        private void ValidateNumericField(object e, CancelEventArgs m)
        {
            // Empty text is accepted. Any other text that int.TryParse rejects, such as "12a",
            // cancels validation so focus stays in the field. "-5" passes.
            if (!int.TryParse(numericTextBox.Text, out int _))
            {
                if (!string.IsNullOrEmpty(numericTextBox.Text))
                {
                    m.Cancel = true;
                }
            }
        }

        private void OnRefreshRequested(object e, EventArgs m)
        {
            InitializeTitleLabel();
        }

        private void OnForumLinkClicked(object e, LinkLabelLinkClickedEventArgs m)
        {
            // LinkData that is not a string becomes null. A non-zero result from OpenUrlInBrowser
            // counts as failure and is logged with the URL between two string-table pieces.
            string tag = m.Link.LinkData as string;
            if (NetUtils.OpenUrlInBrowser(tag) != 0)
            {
                log.Error(string.Concat(StringTable.Get(50574), tag, StringTable.Get(50616)));
                return;
            }
        }

        private void OnWebsiteLinkClicked(object e, LinkLabelLinkClickedEventArgs m)
        {
            string tag = m.Link.LinkData as string;
            if (NetUtils.OpenUrlInBrowser(tag) != 0)
            {
                log.Error(string.Concat(StringTable.Get(50644), tag, StringTable.Get(50686)));
                return;
            }
        }

        private void OnActivateRunningInstanceClick(object e, LinkLabelLinkClickedEventArgs m)
        {
            string dvsPath = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, "TroubleShooter.exe");
            Process[] processes = Process.GetProcessesByName("TroubleShooter");
            // When a process with that name is already running, the first one's main window is
            // brought forward instead of starting another copy.
            if (processes.Length > 0)
            {
                IntPtr mainWindowHandle = processes[0].MainWindowHandle;
                WinApi.SetForegroundWindow(mainWindowHandle);
                return;
            }
            else if (File.Exists(dvsPath))
            {
                ProcessStartInfo processStartInfo1 = new ProcessStartInfo(dvsPath);
                Process.Start(processStartInfo1);
                return;
            }
        }

        private void RaiseSaved(object e, EventArgs m)
        {
            // The null checks let the form work when no callback has been assigned.
            if (SavedCallback != null)
            {
                SavedCallback();
            }
        }

        private void OnLoadSettings(object e, EventArgs m)
        {
            if (ReloadCallback != null)
            {
                ReloadCallback();
            }
            // Controls are refilled only after the reload callback has run, so they show what the
            // callback left in the settings.
            SetControlValues();
        }

        private void OnDownloadAppClick(object e, EventArgs m)
        {
            string str;
            // The stored id defaults to -1 when absent. The Unknown id stops with a log entry, one
            // id uses a fixed path segment, and every other id uses its enum name in the URL
            // before "/whatsnew.txt".
            Programs.ID appId = (Programs.ID) provider.get<int>(Defs.PN.AppId.ToString(), -1);
            if (appId == Programs.ID.Unknown)
            {
                log.Error("strings error with download strings");
                return;
            }

            if (appId == Programs.ID.FreeYTVDownloaderClassic)
            {
                str = "PortableFreeYTDL/";
            }
            else
            {
                str = appId.ToString();
            }
            NetUtils.OpenUrlInBrowser(string.Concat(DvsUrls.DownloadUrlForApps, str, "/whatsnew.txt"));
        }

        private void SetOutputFolderText(string e)
        {
            outputFolderBox.Text = e;
        }

        private void OnPlaceholderClick(object e, EventArgs m)
        {
        }

        private void OnOkClick(object e, EventArgs m)
        {
            string str;
            if (!provider.@get<bool>(Defs.PN.IsActivated.ToString(), false))
            {
                // An unactivated copy with text in the custom folder field runs the activation
                // handler before the folder check.
                if (!string.IsNullOrEmpty(customFolderTextBox.Text))
                {
                    OnActivateClick(activateButton, new EventArgs());
                }
            }

            // VerifyOutputFolder gets the typed folder and the stored one. The result is compared
            // case-insensitively with trailing backslashes ignored, so "C:\Out\" matches "C:\out".
            str = FileUtils.VerifyOutputFolder((string) outputFolderBox.Text, provider.getString(Defs.PN.OutputFolder.ToString()));
            if (string.Compare(str.TrimEnd(new char[] {'\\'}), outputFolderBox.Text.TrimEnd(new char[] {'\\'}), true) == 0)
            {
                base.DialogResult = DialogResult.OK;
                return;
            }
            else
            {
                // On a mismatch the dialog stays open: DialogResult is not set, the returned
                // folder replaces the text, and the output tab is shown.
                MMessageBox.Show(Res.OutputFolderNotFound, Res.WarningCaption);
                outputFolderBox.Text = str;
                optionsTabControl.SelectedTab = outputTab;
                outputFolderBox.Refresh();
                return;
            }
        }

        private void OnOpenLogsFolderClick(object e, EventArgs m)
        {
            string logsPath = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Programs.LogsSubDirName);
            // CreateDirectory does nothing if the folder exists, and ensures a missing logs folder
            // exists before it is opened.
            Directory.CreateDirectory(logsPath);
            FileUtils.OpenDirectory(logsPath);
        }

        private void OnCancelClick(object e, EventArgs m)
        {
            // The language combo goes back to the index saved in savedLanguageIndex before the
            // dialog closes with Cancel.
            if (savedLanguageIndex != LanguageCombo.SelectedIndex)
            {
                LanguageCombo.SelectedIndex = savedLanguageIndex;
            }
            base.DialogResult = DialogResult.Cancel;
        }

        private void OnCheckUpdatesMenuClick(object e, EventArgs m)
        {
            OnCheckUpdatesClick();
        }

        private void OnLogLevelChanged(object e, EventArgs m)
        {
            logStatusLabel.Enabled = logEnabledCheckBox.Checked;
            LogLevelCombo.Enabled = logEnabledCheckBox.Checked;
            // A default level is chosen only when the combo is enabled, has items and has no
            // selection, so an empty combo is never given an index.
            if (LogLevelCombo.Enabled && LogLevelCombo.Items.Count > 0)
            {
                if (LogLevelCombo.SelectedIndex == -1)
                {
                    LogLevelCombo.SelectedIndex = GetComboIndexByLogLevel(logLevel);
                }
            }
        }

        private void OnNameKeyPress(object e, KeyPressEventArgs m)
        {
            // Characters with codes above 'A' are upper-cased with the current culture, so 'b'
            // becomes 'B'. Digits and most punctuation fall below 'A' and pass unchanged.
            if (m.KeyChar > 'A')
            {
                m.KeyChar = m.KeyChar.ToString().ToUpper()[0];
            }
        }
    }
}
