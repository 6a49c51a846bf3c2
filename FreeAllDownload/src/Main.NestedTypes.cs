/*
 * Nested helpers of the main window. A layout adjuster nudges two controls at high DPI for two
 * product IDs. It also returns size values by control id, subtracting 8 pixels when no visual
 * theme is active. Static wrappers read and write Control and Font properties through object-typed
 * parameters. Two small state holders drive the post-update message and the exit prompt, followed
 * by a property-name enum and callback delegate types.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Text;
using Encoding = System.Text.Encoding;
using Microsoft.Win32;

using AlnoZa;
using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.YouTubeResources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.RockIdHelper;


namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		#region class SettingsStore

		private partial class SettingsStore : LayoutAdjusterBase
		{
			/// <summary>
			/// Nothing happens at 96 dpi or below. Above it, for the two listed products only, the
			/// preset combo moves up 1 pixel and the cancel button down 1 pixel. Both offsets are
			/// taken from the stored original positions, so calling this again does not push the
			/// controls further.
			/// </summary>
			public override void AdjustOnDpiChange(string productCode)
			{
				if (((LocalizableForm)owner).dpiX > 96f)
				{
					if (Programs.GetProgramID(productCode) == Programs.ID.FreeYouTubeToMP3ConverterClassic
						|| Programs.GetProgramID(productCode) == Programs.ID.FreeYouTubeToDVDConverter)
					{
						SetControlLocation(((Main)owner).presetComboBox, new Point(originalTopLocation.X, originalTopLocation.Y - 1));
						SetControlLocation(((Main)owner).cancelButton, new Point(originalBottomLocation.X, originalBottomLocation.Y + 1));
					}
				}
			}

			public override object Get(int ctrlId)
			{
				// Only ids 0, 1 and 2 are handled; any other id falls through to -1.
				switch (ctrlId)
				{
					case 0:
						return specificFlags[0];
					case 1:
						// A return of 0 from IsThemeActive means classic style, where 8 is taken
						// off the stored value, so 120 becomes 112. The int cast requires
						// specificFlags[1] to hold a boxed int, otherwise it throws
						// InvalidCastException.
						if (NativeMethods.IsThemeActive() != 0)
							return specificFlags[1];
						else
							return (int)specificFlags[1] - 8;
					case 2:
						// On the first call the owner's current height is cached under this key.
						// Later calls reuse that cached height even if the owner has been resized
						// since; the same 8-pixel classic-style reduction then applies.
						if (!initialDimensionsWidth.ContainsKey(MaximizedModeMaxWidth.ToString()))
						{
							initialDimensionsWidth[MaximizedModeMaxWidth.ToString()] = GetControlHeight(owner);
						}
						return initialDimensionsWidth[MaximizedModeMaxWidth.ToString()] - (NativeMethods.IsThemeActive() != 0 ? 0 : 8);
					default:
						break;
				}
				return -1;
			}

			/// <summary>
			/// Each wrapper below casts its argument directly. An argument of another type throws
			/// InvalidCastException, and null throws NullReferenceException when the property is
			/// accessed.
			/// </summary>
			internal static int GetControlWidth(object control)
			{
				return ((Control)control).Width;
			}

			internal static object GetControlFont(object control)
			{
				return ((Control)control).Font;
			}

			internal static Point GetControlLocation(object control)
			{
				return ((Control)control).Location;
			}

			internal static void SetControlLeft(object control, int left)
			{
				((Control)control).Left = left;
			}

			internal static object GetFontFamily(object font)
			{
				return ((Font)font).FontFamily;
			}

			internal static float GetFontSize(object font)
			{
				return ((Font)font).Size;
			}

			internal static FontStyle GetFontStyle(object font)
			{
				return ((Font)font).Style;
			}

			internal static void SetControlFont(object control, object font)
			{
				((Control)control).Font = (Font)font;
			}

			internal static void SetControlLocation(object control, Point location)
			{
				((Control)control).Location = location;
			}

			internal static object GetControlText(object control)
			{
				return ((Control)control).Text;
			}

			internal static void SetControlText(object control, object text)
			{
				((Control)control).Text = (string)text;
			}

			internal static int GetControlHeight(object control)
			{
				return ((Control)control).Height;
			}
		}

		#endregion

		private sealed class UpdateContext
		{
			public bool silent;
			public Main mainWindow;

			public void ShowUpdateMessage()
			{
				// The message appears only when the download list has at least one item and the
				// update was not marked silent.
				if (mainWindow.downloadList.Items.Count > 0 && !silent)
				{
					MessageBox.Show(mainWindow, AlnoZa.YouTubeResources.Strings.DynUpdateApplied, StringTable.StringTable.GetHiddenString(75874));
				}
			}
		}

		private sealed class ExitPrompt
		{
			public UpdateContext notifier;
			public int retCode;

			public void PromptAndExit()
			{
				// A return code of 2 skips the message box; every other code shows it. The
				// application exits in both cases.
				if (retCode != 2)
				{
					MessageBox.Show(notifier.mainWindow, StringTable.StringTable.GetHiddenString(75908), StringTable.StringTable.GetHiddenString(76030));
				}
				Application.Exit();
			}
		}

		#region PublicEnums

		/// <summary>
		/// Members are numbered consecutively from 0. Inserting or reordering a member changes the
		/// numeric value of every member after it.
		/// </summary>
		public enum PropertyNames
		{
			AddArtWork = 0,
			AddToFFCtxMenu,
			AddToIECtxMenu,
			AskAboutItunesUnsupportedFiles,
			AskToPasteAddedUrls,
			AskToPastePlaylist,
			AudioOnlyOptimizedDetection,
			AutoDownload,
			AutoPasteUrl,
			AutoRedownloadFailedVideos,
			ConversionNeeded,
			ConversionTaskCount,
			ClearHistoryIndex,
			CreateFolderForPlaylist,
			ConversionAfterDownload,
			ConversionPriority,
			DateFormat,
			DontShow3rdPartyWarning,
			DownloadSubtitles,
			EnableAcceleratedDownload,
			EnableExtraDebugLogs,
			EnableTestLogs,
			EnumerateOutputFileNames,
			FIFOProcessing,
			FullDetection,
			HistoryFormHeight,
			HistoryFormLocation,
			IncludeAuthorName,
			IncludeResolutionStandard,
			MaxVideoCountForPlaylist,
			MinimizeToSystemTray,
			MoreYTPrograms,
			NameFormatOrder,
			NeedAccount,
			NicoVideoLogin,
			NicoVideoPasswd,
			NonVisualAccessSupport,
			NotifyAboutRunningAvg,
			NumberOfConnections,
			NumberOfConnectionsThroughProxy,
			OverrideExistingFiles,
			ParseDMPlaylists,
			PasteAddedUrls,
			PasteVideoAsPlaylist,
			PreferMP4,
			Reserved,
			ReverseEnumeration,
			ReplaceUmlauts,
			SaveDownloadList,
			SaveHistory,
			SaveCover,
			SeparateEnumeration,
			Show3DFormats,
			ShowPopularMenu,
			SkipDownloading,
			SlotsForContentDownload,
			SlotsForConversion,
			SlotsForInfoDownload,
			SimplifiedPlaylist,
			StartViewMode,
			LastClearHistoryTme,
			LimitDownloadTo3threads,
			LimitTitleSize,
			MaxTitleLength,
			UseYTTitle,
			CollectStatistics,
			CollectStatisticsExtMethod,
			DownloadMaxSpeed,
		};

		#endregion

		/// <summary>
		/// The delegate types below describe callback signatures for activation, completion,
		/// notification, download-item errors, tag errors and ad display.
		/// </summary>
		private delegate AlnoZa.SubscriptionMgr2.ActivationResult ActivationHandler(AlnoZa.SubscriptionMgr2.ActivationData data);

		private delegate void CompletionCallback();

		private delegate void NotifyCallback();

		private delegate void SimpleCallback();

		private delegate void DliErrorHandler(AlnoZa.Utils.DliItem it, string sError);

		private delegate void TagsErrorHandler(AlnoZa.Utils.TagsInfo tagsInfo, int errId, AlnoZa.RockIdHelper.DictHelper dict, bool silence);

		private delegate void AdShownHandler(AlnoZa.Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs);
	}
}
