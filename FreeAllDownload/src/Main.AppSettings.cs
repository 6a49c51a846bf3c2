/*
 * Sets up the form's persisted settings and reads sizing values from the property table propman.
 * LoadSettings fills the slot, connection, conversion and queue fields from propman keys built as
 * a StringTable prefix plus an enum name. SaveSettings registers each setting name with a starting
 * value through the props saver and copies several propman flags into the provider. Its
 * SlotsForContentDownload and NumberOfConnections defaults are the fields LoadSettings assigns, so
 * they reflect LoadSettings only if it ran earlier. GetSelectedPreset pulls a Preset out of the
 * preset combo box whichever of two item types it holds, and ApplyWindowState re-applies the
 * window state after reading a width limit.
 */
using AlnoZa.AppFx;
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.RockIdHelper;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;
using AlnoZa.Controls;
using AlnoZa.Presets;
using TagAdapter;
using AlnoZa.DialogForms;
using AlnoZa.AdsHelper;
using AlnoZa.TroubleShooter;
using AlnoZa.SlibPinv;
using AlnoZa.SubscriptionMgr2;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		#region App_Settings

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveSettings()
		{
			GetProvider().set(Defs.PN.AppTitle.ToString(), propman[DvsMain.App_Title_PN.ToString()]);

			// Each addStorableValue call pairs a setting name with the value given here; the name
			// is the enum member's ToString, so renaming an enum member changes the key the value
			// is stored under.
			IPropsSaveToHelper helper = GetPropsSaver();
			helper.addStorableValue(Defs.PN.DontShowSubscriptionExpiredMsg.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.AutoPasteUrl.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.AutoDownload.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.AutoStart.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.OutputFolder.ToString(), "");
			helper.addStorableValue(Defs.PN.ShutDown.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.ConversionAfterDownload.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.CheckForUpdatesIndex.ToString(), 0);
			helper.addStorableValue(PropertyNames.StartViewMode.ToString(), 0);
			helper.addStorableValue(PropertyNames.ConversionPriority.ToString(), (int)1);
			helper.addStorableValue(PropertyNames.NameFormatOrder.ToString(), "");
			helper.addStorableValue(PropertyNames.PreferMP4.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.MaxVideoCountForPlaylist.ToString(), DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST);
			helper.addStorableValue(PropertyNames.FullDetection.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.MaxTitleLength.ToString(), DEFAULT_MAX_TITLE_SIZE);
			helper.addStorableValue(PropertyNames.LimitTitleSize.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.FIFOProcessing.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.DownloadMaxSpeed.ToString(), (int)0);
			helper.addStorableValue(Defs.PN.SaveOriginalFiles.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.OverrideExistingFiles.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.AddArtWork.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.NonVisualAccessSupport.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.EnableSounds.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.AddToIECtxMenu.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.AddToFFCtxMenu.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.SaveCover.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.SaveDownloadList.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.SaveHistory.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.ClearHistoryIndex.ToString(), 1);
			// The starting value for the last history clear is the current time, stored as a long
			// tick count rather than a DateTime.
			helper.addStorableValue(PropertyNames.LastClearHistoryTme.ToString(), GetCurrentTime().Ticks);
			helper.addStorableValue(PropertyNames.Show3DFormats.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.NotifyAboutRunningAvg.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.SimplifiedPlaylist.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.EnableAcceleratedDownload.ToString(), (bool)true);
			// defaultSlotCount and defaultConnections come from LoadSettings: 1 slot and
			// DEFAULT_NR_OF_CONNECTIONS when not activated, otherwise the numbers parsed from
			// propman.
			helper.addStorableValue(PropertyNames.SlotsForContentDownload.ToString(), defaultSlotCount);
			helper.addStorableValue(PropertyNames.LimitDownloadTo3threads.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.NumberOfConnections.ToString(), defaultConnections);
			helper.addStorableValue(PropertyNames.NumberOfConnectionsThroughProxy.ToString(), DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
			helper.addStorableValue(PropertyNames.CreateFolderForPlaylist.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.DownloadSubtitles.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.EnableExtraDebugLogs.ToString(), (int)0);
			helper.addStorableValue(PropertyNames.AskToPastePlaylist.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.AskToPasteAddedUrls.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.PasteAddedUrls.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.PasteVideoAsPlaylist.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.SkipDownloading.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.DontShow3rdPartyWarning.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.ShowPopularMenu.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.MinimizeToSystemTray.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.AutoNumberTracks.ToString(), (bool)true);
			helper.addStorableValue(Defs.PN.AutoCompleteTags.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.WriteCurrentYearToTags.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.DefaultComment.ToString(), DvsUrls.CompanyWwwRoot);
			helper.addStorableValue(Defs.PN.AddArtwork.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.UseYTTitle.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.AskAboutItunesUnsupportedFiles.ToString(), (bool)true);
			helper.addStorableValue(PropertyNames.AutoRedownloadFailedVideos.ToString(), (bool)true);

			// The four flags below share one pattern: the propman key is a StringTable prefix plus
			// the enum name, and the flag is true only if that key exists and its value passes
			// IsTrueValue. ContainsKey is checked first so the indexer is read only for keys that
			// exist, and a missing key gives false.
			bool bForbidITunes = false;
			string strPropName = StringTable.GetHiddenString(1770) + Defs.PN.ForbidITunesOption.ToString();
			if (propman.ContainsKey(strPropName) && FormattingFunctions.IsTrueValue(propman[strPropName]))
				bForbidITunes = true;
			GetProvider().set(Defs.PN.ForbidITunesOption.ToString(), bForbidITunes);

			bool bNeedAccount = false;
			strPropName = StringTable.GetHiddenString(1782) + PropertyNames.NeedAccount.ToString();
			if (propman.ContainsKey(strPropName) && FormattingFunctions.IsTrueValue(propman[strPropName]))
				bNeedAccount = true;
			GetProvider().set(PropertyNames.NeedAccount.ToString(), bNeedAccount);

			// The playlist-creation default is the inverse of the forbid flag: true when
			// ForbidITunesOption is off, false when it is on.
			helper.addStorableValue(Defs.PN.CreateITunesPlaylist.ToString(), !bForbidITunes);

			bool bEnableM3UOption = false;
			strPropName = StringTable.GetHiddenString(1794) + Defs.PN.EnableM3UOption.ToString();
			if (propman.ContainsKey(strPropName) && FormattingFunctions.IsTrueValue(propman[strPropName]))
				bEnableM3UOption = true;
			GetProvider().set(Defs.PN.EnableM3UOption.ToString(), bEnableM3UOption);

			// Unlike CreateITunesPlaylist, this default stays false whatever bEnableM3UOption is.
			helper.addStorableValue(Defs.PN.CreateM3UPlaylist.ToString(), (bool)false);

			bool bEditTagsEnabled = false;
			strPropName = StringTable.GetHiddenString(1806) + Defs.PN.TagsEditingEnabled.ToString();
			if (propman.ContainsKey(strPropName) && FormattingFunctions.IsTrueValue(propman[strPropName]))
				bEditTagsEnabled = true;
			GetProvider().set(Defs.PN.TagsEditingEnabled.ToString(), bEditTagsEnabled);

			helper.addStorableValue(PropertyNames.NicoVideoLogin.ToString(), "");
			helper.addStorableValue(PropertyNames.NicoVideoPasswd.ToString(), "");

			// IndexOf returns -1 when DefaultCategory is not in Categories; the ternary stores 0
			// instead, so -1 becomes 0 while 3 stays 3.
			int nCategoryIndex = presetCollection.Categories.IndexOf(presetCollection.DefaultCategory);
			helper.addStorableValue(Defs.PN.LastCategoryIndex.ToString(), nCategoryIndex < 0 ? 0 : nCategoryIndex);
			helper.addStorableValue(Defs.PN.LastPresetIndex.ToString(), presetCollection.DefaultPreset);
			helper.addStorableValue(Defs.PN.DesiredVideoQuality.ToString(), presetCollection2.DefaultPreset);

			// If the provider already holds a negative DesiredVideoQuality, such as -1, it is
			// replaced with the same presetCollection2.DefaultPreset registered on the line above.
			if (GetProvider().containsKey(Defs.PN.DesiredVideoQuality.ToString()))
			{
				int nDesiredQuality = GetProvider().get<int>(Defs.PN.DesiredVideoQuality.ToString());
				if (nDesiredQuality < 0)
					GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), presetCollection2.DefaultPreset);
			}

			helper.addStorableValue(Defs.PN.IncludeDownloadDate.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.IncludeUploadDate.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.IncludeAuthorName.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.IncludeResolutionStandard.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.EnumerateOutputFileNames.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.SeparateEnumeration.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.DateFormat.ToString(), DEFAULT_DATE_FORMAT);
			helper.addStorableValue(PropertyNames.ReverseEnumeration.ToString(), (bool)false);
			helper.addStorableValue(PropertyNames.ReplaceUmlauts.ToString(), (bool)false);
			helper.addStorableValue(Defs.PN.IncludeOriginalFileName.ToString(), (bool)true);
			helper.addStorableValue(Defs.PN.NamePrefix.ToString(), "");
			helper.addStorableValue(Defs.PN.NamePostfix.ToString(), "");
			helper.addStorableValue(Defs.PN.SeparatorIndex.ToString(), 0);
			// FormSize is a string, not a number: a StringTable prefix followed by the form's
			// current height, so a height of 600 gives the prefix plus "600".
			helper.addStorableValue(Defs.PN.FormSize.ToString(), StringTable.GetHiddenString(1818) + GetControlHeight(this).ToString());
			helper.addStorableValue(PropertyNames.HistoryFormHeight.ToString(), -1);
			// Both statistics settings start from the current ExtendedStatistics and
			// StatisticsEnabled members rather than constants.
			helper.addStorableValue(PropertyNames.CollectStatisticsExtMethod.ToString(), ExtendedStatistics);
			helper.addStorableValue(PropertyNames.CollectStatistics.ToString(), StatisticsEnabled);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadSettings()
		{
			// The first read uses as, which gives null for a stored object that is not a string,
			// while the reads below use a direct cast, which throws InvalidCastException for a
			// non-null object that is not a string.
			maxConnections = ParseInt(propman.GetObject(StringTable.GetHiddenString(1826) + PropertyNames.SlotsForInfoDownload.ToString()) as String);
			slotsForConversion = ParseInt((String)propman.GetObject(StringTable.GetHiddenString(1848) + PropertyNames.SlotsForConversion.ToString()));

			// Only when m_bActivated is set does the slot count come from propman; otherwise it is
			// fixed at 1.
			if (m_bActivated)
				defaultSlotCount = ParseInt((String)propman.GetObject(StringTable.GetHiddenString(1870) + PropertyNames.SlotsForContentDownload.ToString()));
			else
				defaultSlotCount = 1;

			// The provider value is set to false first so it exists even when propman lacks the
			// key; only a present key whose value passes IsTrueValue turns it true.
			GetProvider().set(PropertyNames.AudioOnlyOptimizedDetection.ToString(), false);
			string strAudioOnlyPropName = StringTable.GetHiddenString(1892) + PropertyNames.AudioOnlyOptimizedDetection.ToString();
			if (propman.ContainsKey(strAudioOnlyPropName)) {
				String val = propman.GetObject(strAudioOnlyPropName) as String;
				GetProvider().set(PropertyNames.AudioOnlyOptimizedDetection.ToString(), FormattingFunctions.IsTrueValue(val));
			}

			// As with the slot count, the connection count is read from propman only when
			// activated, falling back to DEFAULT_NR_OF_CONNECTIONS.
			if (m_bActivated)
				defaultConnections = ParseInt((String)propman.GetObject(StringTable.GetHiddenString(1914) + PropertyNames.NumberOfConnections.ToString()));
			else
				defaultConnections = DEFAULT_NR_OF_CONNECTIONS;

			// The parsed integer is cast straight to the DownloadQueue enum; C# does not check
			// that the number matches a defined member, so any value is kept as is.
			downloadQueue = (DownloadQueue)ParseInt((String)propman.GetObject(StringTable.GetHiddenString(1936)));
		}

		#endregion App_Settings

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Preset GetSelectedPreset()
		{
			// A null selection returns null before any cast is tried.
			if (GetSelectedComboItem(presetComboBox) == null)
				return null;

			Preset preset = null;
			// If the item is not a ComboBoxItem<Preset>, as yields null and reading Value throws
			// NullReferenceException, which the catch turns into the second attempt.
			try
			{
				preset = (GetSelectedComboItem(presetComboBox) as ComboBoxItem<Preset>).Value;
			}
			catch
			{
				try
				{
					// The second item shape wraps the preset in a CustomListItem whose Object is
					// cast with as; any exception here, or an Object that is not a Preset, leaves
					// preset null.
					preset = (GetSelectedComboItem(presetComboBox) as ComboBoxItem<AlnoZa.Utils.CustomListItem<AlnoZa.Utils.CustomListItemRow>>).Value.Object as Preset;
				}
				catch { }
			}
			return preset;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyWindowState(bool minimize)
		{
			// The width limit is read from currentState and stored before the window state is
			// cycled.
			MaximizedModeMaxWidth = (int)currentState.Get(1);
			FormWindowState saveWindowState = this.WindowState;
			// Switching to Minimized and back to the saved state puts the window through two state
			// changes, so handling that runs on a state change sees the new MaximizedModeMaxWidth;
			// the final state equals the one before the call.
			this.WindowState = FormWindowState.Minimized;
			this.WindowState = saveWindowState;
		}
	}
}
