/*
 * Copies the options dialog's control states into the settings provider: each checkbox, combo
 * index, numeric box and text field is written under its own property key. RememberControlValues
 * drives the save and hands off to SaveProxySettings for the proxy fields and to GetCookiePolicy
 * for the cookie value. Some values are saved only under conditions: site login fields, tag
 * options and the extra-debug flag. The rest of the file holds small helpers for separator lookup,
 * the update-button state and label layout.
 */
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.DialogForms;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;
using AlnoZa.RockIdHelper;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.SubscriptionMgr2.Subscriptions;
using AlnoZa.SubscriptionMgr2.SubscriptionControllers;
using AlnoZa.SubscriptionMgr2.SubscriptionHandlers;
using AlnoZa.Utils;
using static AlnoZa.Utils.Programs;
using AlnoZa.YouTubeResources;
using AlnoZa.TroubleShooter;


namespace FreeAllDownload
{
	public partial class OptionsForm : OptionsFormBase
	{
		/// <summary>
		/// Writes every control value in one pass through provider.set. Nothing here reads the
		/// values back, so a control that is not listed is not saved.
		/// </summary>
		public override void RememberControlValues()
		{
			provider.set(Defs.PN.OutputFolder.ToString(), outputFolderBox.Text);
			provider.set(Defs.PN.AutoPasteUrl.ToString(), checkBoxAutoPaste.Checked);
			provider.set(Main.PropertyNames.AskToPastePlaylist.ToString(), checkBoxRequestPlaylist.Checked);
			provider.set(Main.PropertyNames.AskToPasteAddedUrls.ToString(), checkBoxRequestAddedUrls.Checked);
			provider.set(Main.PropertyNames.AskAboutItunesUnsupportedFiles.ToString(), checkBoxAskAboutiTunesPlaylist.Checked);
			provider.set(Main.PropertyNames.FullDetection.ToString(), checkBoxFullDetection.Checked);
			provider.set(Defs.PN.ShutDown.ToString(), checkBoxShutDown.Checked);
			provider.set(Main.PropertyNames.AutoDownload.ToString(), checkBoxAutoDownload.Checked);
			provider.set(Main.PropertyNames.ConversionAfterDownload.ToString(), checkBoxConvert.Checked);
			provider.set(Main.PropertyNames.ClearHistoryIndex.ToString(), ThemeCombo.SelectedIndex);
			provider.set(Main.PropertyNames.NonVisualAccessSupport.ToString(), checkBoxNonVisual.Checked);
			provider.set(Main.PropertyNames.SaveCover.ToString(), checkBoxSaveCover.Checked);
			provider.set(Defs.PN.SaveOriginalFiles.ToString(), checkBoxSaveOriginalFiles.Checked);
			provider.set(Main.PropertyNames.OverrideExistingFiles.ToString(), keepOpenCheck.Checked);
			provider.set(Main.PropertyNames.SaveHistory.ToString(), checkBoxHistory.Checked);
			provider.set(Defs.PN.DesiredVideoQuality.ToString(), QualityCombo.SelectedIndex);
			provider.set(Main.PropertyNames.MinimizeToSystemTray.ToString(), _minimizeToSystemTray.Checked);
			provider.set(Main.PropertyNames.AutoRedownloadFailedVideos.ToString(), checkBoxNoMoreAttempts.Checked);
			provider.set(Main.PropertyNames.CreateFolderForPlaylist.ToString(), checkBoxCreateFolderForPlaylist.Checked);
			provider.set(Main.PropertyNames.DownloadSubtitles.ToString(), checkBoxDownloadSubtitles.Checked);
			provider.set(Defs.PN.CheckForUpdatesIndex.ToString(), updateCheckCombo.SelectedIndex);
			// The conversion-priority checkbox is stored as an integer, 1 or 0, not as a bool.
			provider.set(Main.PropertyNames.ConversionPriority.ToString(), checkBoxConversionPriority.Checked ? 1 : 0);
			// The stored value is overwritten only while it is below 2. A value of 2 or more stays
			// as it is whatever the checkbox shows: a stored 3 stays 3, while a stored 1 with the
			// box cleared becomes 0.
			if (provider.get<int>(Main.PropertyNames.EnableExtraDebugLogs.ToString(), 0) < 2)
				provider.set(Main.PropertyNames.EnableExtraDebugLogs.ToString(), logEnabledCheckBox.Checked ? 1 : 0);
			provider.set(Defs.PN.CreateITunesPlaylist.ToString(), checkBoxPlaylistItunes.Checked);
			provider.set(Defs.PN.CreateM3UPlaylist.ToString(), checkBoxPlaylistFile.Checked);
			provider.set(Defs.PN.EnableSounds.ToString(), checkBoxEnableSounds.Checked);
			provider.set(Main.PropertyNames.Show3DFormats.ToString(), checkBox3Dvideo.Checked);
			provider.set(Defs.CommonPN.UseCookies.ToString(), VerboseCheck.Checked);
			provider.set(Defs.PN.AccelerateEncoding.ToString(), accelerateEncodingCheckBox.Checked);
			provider.set(Main.PropertyNames.EnableAcceleratedDownload.ToString(), delayCheck.Checked);
			provider.set(Main.PropertyNames.SkipDownloading.ToString(), notifyCheck.Checked);
			provider.set(Main.PropertyNames.SimplifiedPlaylist.ToString(), checkBoxSimplifiedPlaylist.Checked);
			// The numeric up-down values are decimals, and the int cast drops any fraction before
			// storing.
			provider.set(Main.PropertyNames.NumberOfConnections.ToString(), (int)RetryCountUpDown.Value);
			provider.set(Main.PropertyNames.DownloadMaxSpeed.ToString(), (int)PriorityUpDown.Value);
			provider.set(Main.PropertyNames.NumberOfConnectionsThroughProxy.ToString(), (int)ThreadCountUpDown.Value);
			provider.set(Main.PropertyNames.MaxVideoCountForPlaylist.ToString(), (int)TimeoutUpDown.Value);
			provider.set(AlnoZa.Utils.Programs.RVN.ShowInBrowserCtxMenu.ToString(), checkBoxShowInBrowserCtxMenu.Checked);
			provider.set(Main.PropertyNames.AddToIECtxMenu.ToString(), checkBoxAddToIECtxMenu.Checked);
			provider.set(Main.PropertyNames.AddToFFCtxMenu.ToString(), FirstOptionCheck.Checked);
			provider.set(Main.PropertyNames.PreferMP4.ToString(), useDefaultName.Checked);
			provider.set(Main.PropertyNames.LimitTitleSize.ToString(), BufferEnabledCheck.Checked);
			provider.set(Main.PropertyNames.MaxTitleLength.ToString(), (int)BufferSizeUpDown.Value);
			provider.set(Main.PropertyNames.FIFOProcessing.ToString(), checkBoxFIFOProcessing.Checked);

			// Proxy fields go through their own method because it may change the proxy combo and
			// port box before they are stored.
			SaveProxySettings();

			{
				// The password text is run through ecdc.make with its property name and true. It
				// is computed on every save but stored only below.
				string nicoVideoPasswd = AlnoZa.Utils.ecdc.make(textBoxNicoVideoPasswd.Text, Main.PropertyNames.NicoVideoPasswd.ToString(), true);
				// The login and password keys are written only when the selected site item equals
				// the NicoVideo name. For any other site, the values already stored are left
				// unchanged.
				if ((videoSiteCombo.SelectedItem as string) == VideoSite.NicoVideo.ToString())
				{
					provider.set(Main.PropertyNames.NicoVideoPasswd.ToString(), nicoVideoPasswd);
					provider.set(Main.PropertyNames.NicoVideoLogin.ToString(), templateTextBox.Text);
				}
			}

			provider.set(Defs.PN.SeparatorIndex.ToString(), PresetCombo.SelectedIndex);
			provider.set(Defs.PN.NamePrefix.ToString(), suffixTextBox.Text);
			provider.set(Defs.PN.NamePostfix.ToString(), separatorTextBox.Text);
			provider.set(Main.PropertyNames.LimitDownloadTo3threads.ToString(), checkBoxLimit3.Checked);

			// Builds the name-part order from each tagged item's integer tag in list order, joined
			// by a separator string from StringTable. For example, tags 3, 0, 5 give "3",
			// separator, "0", separator, "5". No separator is placed before the first entry.
			string nameFormatOrder = "";
			foreach (ListViewItem li in PresetListView.Items)
			{
				if (li.Tag != null)
				{
					nameFormatOrder = string.Concat(nameFormatOrder, !string.IsNullOrEmpty(nameFormatOrder) ? StringTable.Get(63058) : "", (int)li.Tag);
				}
				if (li.Tag == null)
					continue;
				// Each tag is cast to NamePart, and its checked state goes to that part's include
				// key. Parts not listed in the switch add to the order string only.
				NamePart part = (NamePart)li.Tag;
				switch (part)
				{
					case NamePart.Author:
						provider.set(Main.PropertyNames.IncludeAuthorName.ToString(), li.Checked);
						break;
					case NamePart.DownloadDate:
						provider.set(Defs.PN.IncludeDownloadDate.ToString(), li.Checked);
						break;
					case NamePart.ResolutionStandard:
						provider.set(Main.PropertyNames.IncludeResolutionStandard.ToString(), li.Checked);
						break;
					case NamePart.UploadDate:
						provider.set(Defs.PN.IncludeUploadDate.ToString(), li.Checked);
						break;
					case NamePart.Title:
						provider.set(Defs.PN.IncludeOriginalFileName.ToString(), li.Checked);
						break;
					case NamePart.Numbering:
						provider.set(Main.PropertyNames.EnumerateOutputFileNames.ToString(), li.Checked);
						break;
				}
			}
			provider.set(Main.PropertyNames.NameFormatOrder.ToString(), nameFormatOrder);

			provider.set(Main.PropertyNames.SeparateEnumeration.ToString(), confirmCheck.Checked);
			provider.set(Main.PropertyNames.ReverseEnumeration.ToString(), autoStartCheck.Checked);
			// If nothing is selected in the date-format combo, the cast yields null and null is
			// stored.
			provider.set(Main.PropertyNames.DateFormat.ToString(), (string)DateFormatCombo.SelectedItem);
			provider.set(Main.PropertyNames.ReplaceUmlauts.ToString(), checkBoxReplaceUmlauts.Checked);

			// When logging is unchecked the level is forced to 0, so the combo's choice is stored
			// only while logging is enabled.
			int logLevel = logEnabledCheckBox.Checked ? GetLogLevelFromCombo() : 0;
			provider.set(Defs.PN.LogLevel.ToString(), logLevel);

			// Tag options are written only while tag editing is enabled. Otherwise their earlier
			// stored values remain.
			if (provider.getBool(Defs.PN.TagsEditingEnabled.ToString()))
			{
				provider.set(Defs.PN.AutoNumberTracks.ToString(), checkBoxAutoNumberTracks.Checked);
				provider.set(Defs.PN.AutoCompleteTags.ToString(), checkBoxTags.Checked);
				provider.set(Defs.PN.WriteCurrentYearToTags.ToString(), checkBoxWriteCurrentYear.Checked);
				provider.set(Defs.PN.DefaultComment.ToString(), textBoxComment.Text);
				provider.set(Defs.PN.AddArtwork.ToString(), checkBoxUseCover.Checked);
				provider.set(Main.PropertyNames.UseYTTitle.ToString(), checkBoxTitle.Checked);
			}

			provider.set(Main.PropertyNames.ParseDMPlaylists.ToString(), checkBoxParseDMPlaylists.Checked);
			provider.set(Defs.CommonPN.CookiePolicy.ToString(), GetCookiePolicy());
		}

		/// <summary>
		/// Turns the combo position into the stored policy number. Index 0 gives 0, index 1 gives
		/// 100, and indexes 2 to 5 give 1 to 4. Any other index, such as -1 when nothing is
		/// selected, falls through to 0.
		/// </summary>
		private int GetCookiePolicy()
		{
			switch (cookiePolicyCombo.SelectedIndex)
			{
				case 0:
					return 0;
				case 1:
					return 100;
				case 2:
					return 1;
				case 3:
					return 2;
				case 4:
					return 3;
				case 5:
					return 4;
			}
			return 0;
		}

		/// <summary>
		/// The checks change the controls themselves, so the dialog shows what was stored. The
		/// first check runs first: an invalid address with type 2 resets the type to 0, so the
		/// empty-port default is then skipped.
		/// </summary>
		private void SaveProxySettings()
		{
			if (proxyTypeCombo.SelectedIndex == 2 && !AlnoZa.Utils.FormattingFunctions.IsProxyNameValid(textBoxProxyAddress.Text))
			{
				proxyTypeCombo.SelectedIndex = 0;
			}
			if (proxyTypeCombo.SelectedIndex == 2 && string.IsNullOrEmpty(numericTextBox.Text))
			{
				// An empty port with proxy type 2 is filled with the library's default proxy port
				// before saving.
				numericTextBox.Text = AlnoZa.Utils.WebDefs.kDefaultProxyPort.ToString();
			}
			provider.set(Defs.CommonPN.UseProxy.ToString(), proxyTypeCombo.SelectedIndex);

			// The same user name and processed password are stored under both the proxy keys and
			// the system-proxy keys.
			string passwd = AlnoZa.Utils.ecdc.make(textBoxProxyPassword.Text, Defs.PN.ProxyPassword.ToString(), true);
			provider.set(Defs.PN.ProxyAddress.ToString(), textBoxProxyAddress.Text);
			provider.set(Defs.PN.ProxyPort.ToString(), numericTextBox.Text);
			provider.set(Defs.PN.ProxyUserName.ToString(), textBoxProxyUser.Text);
			provider.set(Defs.PN.ProxyPassword.ToString(), passwd);
			provider.set(Defs.PN.SystemProxyUserName.ToString(), textBoxProxyUser.Text);
			provider.set(Defs.PN.SystemProxyPassword.ToString(), passwd);
		}

		public override void OnFormClosedByCancel()
		{
		}

		/// <summary>
		/// Walks NamedValues in enumeration order and returns the key at position index. For
		/// example, index 2 returns the third key. A negative index or one past the end returns
		/// null.
		/// </summary>
		public static string GetSeparatorChar(int index)
		{
			int i = 0;
			foreach (var kvp in NamedValues)
			{
				if (i++ == index)
				{
					return kvp.Key;
				}
			}
			return null;
		}

		void LoadUpdateCheckOption()
		{
			// When nothing is stored, the result defaults to VersionIsUpToDate, so the button
			// stays hidden. It shows only for UpdateIsAvailable.
			UpdateCheckResult res = provider.get<UpdateCheckResult>(Defs.PN.CheckUpdateResult.ToString(), UpdateCheckResult.VersionIsUpToDate);
			PrimaryIconButton.Visible = (res == UpdateCheckResult.UpdateIsAvailable);
		}

		void InitializeSelectedIndex()
		{
			// Places labelNote 2 pixels to the right of checkBoxNote's right edge.
			labelNote.Left = checkBoxNote.Right + 2;
		}
	}
}
