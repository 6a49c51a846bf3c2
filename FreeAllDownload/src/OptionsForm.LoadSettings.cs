/*
 * Fills the options dialog's controls from stored settings, reading each one from provider by its
 * property-name string, either through getBool, getInt and getString or through get<T> with an
 * explicit default. DoSetControlValues works through six try blocks (shortcut, output, file name,
 * language, log and tags). Each block logs its own error, so a failure in one group still lets the
 * later groups run. Some settings also change the form itself: activation state enables or
 * disables controls, a disabled M3U option hides and moves controls, and disabled tag editing
 * removes the tags tab. The PresetListView check handler is detached while its items are set from
 * storage.
 */
namespace FreeAllDownload {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	
	using AlnoZa.AppFx;
	using AlnoZa.AppFxApi;
	using AlnoZa.Controls;
	using AlnoZa.DialogForms;
	using AlnoZa.Resources.Linguist.App;
	using AlnoZa.Utils;
	using AlnoZa.VideoUtils;
	
	public partial class OptionsForm : OptionsFormBase {
		#region Variables
		#endregion
		
		#region Functions

        /// <summary>
        /// Copies stored values into the controls in a fixed order. A helper call placed between
        /// reads sees the controls already set above it and none of those set below it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]		protected override void DoSetControlValues()
        {
            if (log.IsDebugEnabled)
                log.Debug("DoSetControlValues: {");
            // Within one block, a throwing line skips every later line of that block. For example,
            // a stored update index that is out of the combo's range throws at the SelectedIndex
            // assignment, and the catch below is reached without any of the numeric boxes or
            // playlist checks being set.
            try
            {
                this.FillCodecOptions();
                this.FillAdvancedVideoPresets();
                // Settings come from two key sets, AlnoZa.AppFxApi.Defs.PN and Main.PropertyNames.
                // Each key is passed as the enum value's ToString() name, so renaming an enum
                // member changes which stored value is read.
                this.autoPasteUrlCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.AutoPasteUrl.ToString());
                this.autoRedownloadFailedCheck.Checked = this.provider.getBool(Main.PropertyNames.AutoRedownloadFailedVideos.ToString());
                this.askToPastePlaylistCheck.Checked = this.provider.getBool(Main.PropertyNames.AskToPastePlaylist.ToString());
                this.askToPasteAddedUrlsCheck.Checked = this.provider.getBool(Main.PropertyNames.AskToPasteAddedUrls.ToString());
                this.askAboutITunesUnsupportedCheck.Checked = this.provider.getBool(Main.PropertyNames.AskAboutItunesUnsupportedFiles.ToString());
                this.shutDownCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString());
                this.autoDownloadCheck.Checked = this.provider.getBool(Main.PropertyNames.AutoDownload.ToString());
                this.saveHistoryCheck.Checked = this.provider.getBool(Main.PropertyNames.SaveHistory.ToString());
                this.nonVisualAccessCheck.Checked = this.provider.getBool(Main.PropertyNames.NonVisualAccessSupport.ToString());
                this.notifyCheck.Checked = this.provider.getBool(Main.PropertyNames.SkipDownloading.ToString());
                this.parseDMPlaylistsCheck.Checked = this.provider.getBool(Main.PropertyNames.ParseDMPlaylists.ToString());
                this.conversionAfterDownloadCheck.Checked = this.provider.getBool(Main.PropertyNames.ConversionAfterDownload.ToString());
                // Bound as written, VerboseCheck reflects the UseCookies setting. This get<bool>
                // call and the two below it supply false when nothing is stored.
                this.VerboseCheck.Checked = this.provider.get<bool>(AlnoZa.AppFxApi.Defs.CommonPN.UseCookies.ToString(), false);
                this.fullDetectionCheck.Checked = this.provider.get<bool>(Main.PropertyNames.FullDetection.ToString(), false);
                this.minimizeToTrayCheck.Checked = this.provider.get<bool>(Main.PropertyNames.MinimizeToSystemTray.ToString(), false);
                this.show3DFormatsCheck.Checked = this.provider.getBool(Main.PropertyNames.Show3DFormats.ToString());
                this.useDefaultName.Checked = this.provider.getBool(Main.PropertyNames.PreferMP4.ToString());
                this.saveCoverCheck.Checked = this.provider.getBool(Main.PropertyNames.SaveCover.ToString());
                this.downloadSubtitlesCheck.Checked = this.provider.getBool(Main.PropertyNames.DownloadSubtitles.ToString());
                this.enableSoundsCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.EnableSounds.ToString());
                this.simplifiedPlaylistCheck.Checked = this.provider.getBool(Main.PropertyNames.SimplifiedPlaylist.ToString());
                bool isActivated = this.provider.get<bool>(AlnoZa.AppFxApi.Defs.PN.IsActivated.ToString(), false);
                // When the product is not activated, the combo is forced to index 0 and locked,
                // whatever index is stored. Unlike the proxy and theme combos below, this index is
                // not range-checked.
                this.updateCheckCombo.SelectedIndex = isActivated ? this.provider.getInt(AlnoZa.AppFxApi.Defs.PN.CheckForUpdatesIndex.ToString()) : 0;
                this.updateCheckCombo.Enabled = isActivated;
                // NumericUpDown.Value throws ArgumentOutOfRangeException for a value outside the
                // control's Minimum and Maximum, so a stored count beyond those limits ends this
                // block at that line.
                this.RetryCountUpDown.Value = new decimal(this.provider.get<int>(Main.PropertyNames.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS));
                this.ThreadCountUpDown.Value = new decimal(this.provider.get<int>(Main.PropertyNames.NumberOfConnectionsThroughProxy.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY));
                // TimeoutUpDown shows MaxVideoCountForPlaylist, read with getInt and no explicit
                // default.
                this.TimeoutUpDown.Value = new decimal(this.provider.getInt(Main.PropertyNames.MaxVideoCountForPlaylist.ToString()));
                // Priority is stored as an int. Only the value 1 checks the box, so 0, 2 or any
                // other value leaves it unchecked.
                this.conversionPriorityCheck.Checked = this.provider.getInt(Main.PropertyNames.ConversionPriority.ToString()) == 1;
                this.PriorityUpDown.Value = new decimal(this.provider.get<int>(Main.PropertyNames.DownloadMaxSpeed.ToString(), 0));
                this.addToIECheck.Checked = this.provider.getBool(Main.PropertyNames.AddToIECtxMenu.ToString());
                this.FirstOptionCheck.Checked = this.provider.getBool(Main.PropertyNames.AddToFFCtxMenu.ToString());
                // The combined context-menu box is derived rather than stored. It is checked when
                // either the IE or the FF menu setting is on, for example IE false and FF true
                // gives true.
                this.contextMenuCheck.Checked = this.addToIECheck.Checked || this.FirstOptionCheck.Checked;
                this.BufferEnabledCheck.Checked = this.provider.getBool(Main.PropertyNames.LimitTitleSize.ToString());
                this.BufferSizeUpDown.Value = new decimal(this.provider.get<int>(Main.PropertyNames.MaxTitleLength.ToString(), Main.DEFAULT_MAX_TITLE_SIZE));
                // The size box is usable only while its checkbox is on, matching the stored
                // LimitTitleSize value.
                this.BufferSizeUpDown.Enabled = this.BufferEnabledCheck.Checked;
                this.fifoProcessingCheck.Checked = this.provider.getBool(Main.PropertyNames.FIFOProcessing.ToString());
                // A forbidden iTunes option overrides the stored CreateITunesPlaylist value: the
                // box is cleared and disabled. The else branch sets only Checked and leaves
                // Enabled untouched.
                if (this.provider.get<bool>(AlnoZa.AppFxApi.Defs.PN.ForbidITunesOption.ToString()))
                {
                    this.createITunesPlaylistCheck.Checked = false;
                    this.createITunesPlaylistCheck.Enabled = false;
                }
                else
                {
                    this.createITunesPlaylistCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.CreateITunesPlaylist.ToString());
                }
                if (this.provider.get<bool>(AlnoZa.AppFxApi.Defs.PN.EnableM3UOption.ToString()))
                {
                    this.createM3UPlaylistCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.CreateM3UPlaylist.ToString());
                }
                else
                {
                    // With M3U disabled, the box is hidden and the controls around it are shifted
                    // to close the gap.
                    this.createM3UPlaylistCheck.Checked = false;
                    this.createM3UPlaylistCheck.Enabled = false;
                    this.createM3UPlaylistCheck.Visible = false;
                    // BufferEnabledCheck takes the hidden box's vertical position, and the size
                    // box sits 3 pixels higher than that to line up with it. saveCoverCheck goes
                    // 10 pixels below downloadSubtitlesCheck, for example Top 100 and Height 17
                    // gives 127.
                    this.BufferEnabledCheck.Top = this.createM3UPlaylistCheck.Top;
                    this.BufferSizeUpDown.Top = this.BufferEnabledCheck.Top - 3;
                    this.saveCoverCheck.Top = this.downloadSubtitlesCheck.Top + this.downloadSubtitlesCheck.Height + 10;
                }
                this.limitThreadsCheck.Checked = this.provider.getBool(Main.PropertyNames.LimitDownloadTo3threads.ToString());
                // Accelerated download shows as checked only when it is stored as on and the
                // product is activated. The box is enabled by activation alone.
                this.delayCheck.Checked = this.provider.get<bool>(Main.PropertyNames.EnableAcceleratedDownload.ToString(), false) && this.provider.get<bool>(AlnoZa.AppFxApi.Defs.PN.IsActivated.ToString(), false);
                this.delayCheck.Enabled = this.provider.get<bool>(AlnoZa.AppFxApi.Defs.PN.IsActivated.ToString(), false);
            }
            catch (Exception ex)
            {
                log.Error("Set shortcut controls values. Error: " + ex.Message);
            }

            try
            {
                this.saveOriginalFilesCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.SaveOriginalFiles.ToString());
                this.keepOpenCheck.Checked = this.provider.getBool(Main.PropertyNames.OverrideExistingFiles.ToString());
                // The output folder goes through SetOutputFolderText rather than being assigned to
                // a text box directly.
                this.SetOutputFolderText(this.provider.getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()));
                this.createPlaylistFolderCheck.Checked = this.provider.getBool(Main.PropertyNames.CreateFolderForPlaylist.ToString());
            }
            catch (Exception ex)
            {
                log.Error("Set output controls values. Error: " + ex.Message);
            }

            try
            {
                int index = this.provider.get<int>(AlnoZa.AppFxApi.Defs.CommonPN.UseProxy.ToString(), 0);
                // Out-of-range stored indexes fall back to 0. For example, a stored 5 with three
                // proxy types, or a stored -1, both select index 0.
                this.proxyTypeCombo.SelectedIndex = index >= 0 && index < this.proxyTypeCombo.Items.Count ? index : 0;
                // ClearHistoryIndex drives ThemeCombo and defaults to 1 when nothing is stored. If
                // the combo holds only one item, that default fails the range check and index 0 is
                // used.
                index = this.provider.get<int>(Main.PropertyNames.ClearHistoryIndex.ToString(), 1);
                this.ThemeCombo.SelectedIndex = index >= 0 && index < this.ThemeCombo.Items.Count ? index : 0;
                this.proxyAddressTextBox.Text = this.provider.getString(AlnoZa.AppFxApi.Defs.PN.ProxyAddress.ToString());
                this.numericTextBox.Text = this.provider.getString(AlnoZa.AppFxApi.Defs.PN.ProxyPort.ToString());
                this.proxyUserNameTextBox.Text = this.provider.getString(AlnoZa.AppFxApi.Defs.PN.ProxyUserName.ToString());
                // The stored password string is passed through ecdc.make together with its own
                // property name and false, and the result is shown in the password box.
                string password = ecdc.make(this.provider.getString(AlnoZa.AppFxApi.Defs.PN.ProxyPassword.ToString()), AlnoZa.AppFxApi.Defs.PN.ProxyPassword.ToString(), false);
                this.proxyPasswordTextBox.Text = password;
                // RefreshOptionCheckBoxes runs after the proxy fields are filled and before the
                // name prefix and postfix text boxes are set.
                this.RefreshOptionCheckBoxes();
                this.suffixTextBox.Text = this.provider.getString(AlnoZa.AppFxApi.Defs.PN.NamePrefix.ToString());
                this.separatorTextBox.Text = this.provider.getString(AlnoZa.AppFxApi.Defs.PN.NamePostfix.ToString());
                // The handler is removed so that setting item.Checked in the loop below does not
                // raise HandleItemChecked for every item. It is re-attached after the loop.
                this.PresetListView.ItemChecked -= new ItemCheckedEventHandler(this.HandleItemChecked);
                // BuildFileName receives the stored name-format order before the loop reads the
                // list items. The loop casts every item's Tag to NamePart, so an item whose Tag is
                // not a NamePart throws InvalidCastException here.
                this.BuildFileName(this.provider.getString(Main.PropertyNames.NameFormatOrder.ToString()));
                // Each recognised name part sets both the list item and its matching option item
                // from the same stored flag. Parts that have no case keep their current check
                // state.
                foreach (ListViewItem item in this.PresetListView.Items)
                {
                    OptionsForm.NamePart namePart = (OptionsForm.NamePart)item.Tag;
                    switch (namePart)
                    {
                        case OptionsForm.NamePart.Numbering:
                            item.Checked = this.provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                            this.FirstOptionItem.Checked = this.provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                            break;
                        case OptionsForm.NamePart.Title:
                            item.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeOriginalFileName.ToString());
                            this.SecondOptionItem.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeOriginalFileName.ToString());
                            break;
                        case OptionsForm.NamePart.DownloadDate:
                            item.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeDownloadDate.ToString());
                            this.FourthOptionItem.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeDownloadDate.ToString());
                            break;
                        // UploadDate maps to ThirdOptionItem and DownloadDate to FourthOptionItem,
                        // so the option item order differs from the case order here.
                        case OptionsForm.NamePart.UploadDate:
                            item.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeUploadDate.ToString());
                            this.ThirdOptionItem.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeUploadDate.ToString());
                            break;
                        case OptionsForm.NamePart.Author:
                            item.Checked = this.provider.getBool(Main.PropertyNames.IncludeAuthorName.ToString());
                            this.FifthOptionItem.Checked = this.provider.getBool(Main.PropertyNames.IncludeAuthorName.ToString());
                            break;
                        case OptionsForm.NamePart.ResolutionStandard:
                            item.Checked = this.provider.getBool(Main.PropertyNames.IncludeResolutionStandard.ToString());
                            this.SixthOptionItem.Checked = this.provider.getBool(Main.PropertyNames.IncludeResolutionStandard.ToString());
                            break;
                    }
                }
                // The handler is re-attached only after every item has its stored state, so user
                // clicks from now on go to HandleItemChecked.
                this.PresetListView.ItemChecked += new ItemCheckedEventHandler(this.HandleItemChecked);
                this.InitializeTitleLabel();
                this.confirmCheck.Checked = this.provider.getBool(Main.PropertyNames.SeparateEnumeration.ToString());
                // The separate and reverse enumeration boxes are enabled only when numbering of
                // output names is stored as on. Their checked state is still loaded when they are
                // disabled.
                this.confirmCheck.Enabled = this.provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                this.autoStartCheck.Enabled = this.provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                this.autoStartCheck.Checked = this.provider.getBool(Main.PropertyNames.ReverseEnumeration.ToString());
                this.replaceUmlautsCheck.Checked = this.provider.getBool(Main.PropertyNames.ReplaceUmlauts.ToString());
                int separatorIndex = this.provider.getInt(AlnoZa.AppFxApi.Defs.PN.SeparatorIndex.ToString());
                // An out-of-range separator index falls back to the first preset, or to -1 (no
                // selection) when the combo is empty. For example, a stored 4 with two presets
                // selects 0, and an empty list gives -1.
                this.PresetCombo.SelectedIndex = separatorIndex >= 0 && separatorIndex < this.PresetCombo.Items.Count ? separatorIndex : (this.PresetCombo.Items.Count > 0 ? 0 : -1);
                // The password variable is reused here. The second stored password goes through
                // the same ecdc.make call, keyed by its own property name.
                password = ecdc.make(this.provider.getString(Main.PropertyNames.NicoVideoPasswd.ToString()), Main.PropertyNames.NicoVideoPasswd.ToString(), false);
                this.nicoPasswordTextBox.Text = password;
                this.templateTextBox.Text = this.provider.getString(Main.PropertyNames.NicoVideoLogin.ToString());
            }
            catch (Exception ex)
            {
                log.Error("Set file name controls values. Error: " + ex.Message);
            }

            try
            {
                // Records the language combo's index as it stands at this point, before the four
                // calls that follow.
                this.savedLanguageIndex = this.LanguageCombo.SelectedIndex;
                this.LoadUpdateCheckOption();
                this.SetupLinkLabels();
                this.ApplyActivationLayout();
                this.InitializeSelectedIndex();
            }
            catch (Exception ex)
            {
                log.Error("Set language controls values. Error: " + ex.Message);
            }

            try
            {
                // The log level falls back to this.logLevel when none is stored. Any level above 0
                // turns logging on, for example a level of 0 leaves the checkbox cleared.
                int level = this.provider.get<int>(AlnoZa.AppFxApi.Defs.PN.LogLevel.ToString(), this.logLevel);
                this.logEnabledCheckBox.Checked = level > 0;
                // The change handler is invoked directly with null event args, after the checkbox
                // is set and before the level combo index is chosen.
                this.OnLogLevelChanged(this, null);
                // The stored level is converted to a combo position through
                // GetComboIndexByLogLevel rather than being used as an index directly.
                this.LogLevelCombo.SelectedIndex = this.GetComboIndexByLogLevel(level);
            }
            catch (Exception ex)
            {
                log.Error("Set log controls values. Error: " + ex.Message);
            }

            try
            {
                // Tag controls are filled only when tag editing is enabled. Otherwise the tags tab
                // is removed once, and clearing tagsTabPage makes the null check skip the removal
                // on any later call.
                if (this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.TagsEditingEnabled.ToString()))
                {
                    this.autoNumberTracksCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString());
                    this.useTitleCheck.Checked = this.provider.getBool(Main.PropertyNames.UseYTTitle.ToString());
                    this.autoCompleteTagsCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.AutoCompleteTags.ToString());
                    this.writeYearCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString());
                    this.defaultCommentTextBox.Text = this.provider.getString(AlnoZa.AppFxApi.Defs.PN.DefaultComment.ToString());
                    this.addArtworkCheck.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());
                }
                else if (this.tagsTabPage != null && this.optionsTabControl.TabPages.Contains(this.tagsTabPage))
                {
                    this.optionsTabControl.TabPages.Remove(this.tagsTabPage);
                    this.tagsTabPage = null;
                }
                // Acceleration options are loaded in both branches, after the tag settings are
                // either applied or the tags tab is dropped.
                this.LoadAccelerationOptions();
            }
            catch (Exception ex)
            {
                log.Error("Set tags controls values. Error: " + ex.Message);
            }
            // The closing debug line is written without the IsDebugEnabled check that guards the
            // opening one.
            log.Debug("DoSetControlValues: }");
        }

		#endregion
	}
}
