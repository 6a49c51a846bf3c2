/*
 * Finishes a download in the main form. When a download ends, it finds the finished item or
 * sub-item and records timing and statistics. It then either queues a conversion task or marks the
 * item Completed, and fetches caption files as subtitles when that setting is on. Completion
 * callbacks can arrive off the UI thread, so HandleDownloadCompleted re-invokes itself on the form
 * thread before it touches completedDownloadCount, m_bShowOfferScreen or collectedItems. Converter
 * callbacks store the converted name, conversion id and start time on the item's DliItemInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.RockIdHelper;
using AlnoZa.Utils;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Returns true as soon as one checked sub-item is in a state other than Completed, Failed
		/// or Cancelled. A null item, UserData that is not a DliItemInfo, a null CheckedSubItems
		/// and an empty list all give false.
		/// </summary>
		private bool HasUnfinishedSubItems(DliItem item)
		{
			if (item == null)
				return false;

			DliItemInfo items = item.UserData as DliItemInfo;
			bool haveDownload = false;

			if (items == null || items.CheckedSubItems == null)
				return false;
			
			foreach (DliItem it in items.CheckedSubItems)
			{
				if (it.State == DliItem.ItemState.Completed ||
					it.State == DliItem.ItemState.Failed ||
					it.State == DliItem.ItemState.Cancelled)
				{
					continue;
				}

				haveDownload = true;
				break;
			}

			return haveDownload;
		}
		
		/// <summary>
		/// Refreshes the state, list entry and buttons for one item, adds it to collectedItems only
		/// when Completed, and calls StartDownloadThread last, after the list and empty-state view
		/// are refreshed.
		/// </summary>
		private void UpdateItemView(DliItem item)
		{
			UpdateItemState(item);
			AddDownloadItem(item);
			UpdateButtons();

			if ((playlistForm != null))
			{
				// UserData is cast directly, so the item must carry a DliItemInfo here; if
				// UserData is null, reading Id throws.
				playlistForm.DisableControls(((DliItemInfo)item.UserData).Id);
			}

			if (item.State == DliItem.ItemState.Completed)
			{
				collectedItems.Add(item);
			}

			downloadList.Refresh(true);
			UpdateEmptyState();
			StartDownloadThread();
		}

		/// <summary>
		/// Downloads each URL in CcUrls to one temporary path and converts it with
		/// Google2SRTConverter into a separate subtitle file. It then deletes the temporary file.
		/// The base name is the converted file if it exists, otherwise the downloaded file; for
		/// example, C:\v\clip.mp4 gives the temporary path C:\v\clip.srt.
		/// </summary>
		private void DownloadCaptionFiles(DliItem item)
		{
			DliItemInfo items = item.UserData as DliItemInfo;

			// items is not null-checked, so UserData must be a DliItemInfo.
			if (items.CcUrls == null || items.CcUrls.Length == 0)
				return;

			string ccFileName = File.Exists(items.OutputFileNameAfterConversion)
				? items.OutputFileNameAfterConversion
				: items.OutputFileNameAfterDownloading;

			ccFileName = Path.ChangeExtension(ccFileName, ".srt");

			for (int i = 0; i < items.CcUrls.Length; i++)
			{
				string url = items.CcUrls[i];
				// A new WebClient is created for each URL, and the proxy is set only when
				// GetWebProxy returns non-null.
				WebClient client = new WebClient();

				if (GetWebProxy() != null)
				{
					client.Proxy = GetWebProxy();
				}

				try
				{
					// Every URL reuses the same temporary path. This works because each file is
					// converted and deleted before the next pass. A failed download is logged and
					// the loop moves to the next URL.
					client.DownloadFile(url, ccFileName);
				}
				catch (Exception ex)
				{
					Log.Debug(url + " " + ex.ToString());
					continue;
				}

				string language = "";

				try
				{
					// The language is the text between two markers in the URL. If the end marker
					// is missing, IndexOf returns -1, the Substring length goes negative, and the
					// exception is caught, leaving language empty.
					int index = url.IndexOf(StringTable.StringTable.Get(10818)) + 5;
					int indexEnd = url.IndexOf(StringTable.StringTable.Get(10832), index);

					language = url.Substring(index, indexEnd - index);
				}
				catch (Exception ex)
				{
					Log.Debug(StringTable.StringTable.Get(10838) + url + StringTable.StringTable.Get(10942) + ex.ToString());
				}

				// The separator prefix is added only when a language was found, so an empty
				// language leaves the base name unchanged.
				if (language != "")
				{
					language = StringTable.StringTable.Get(10948) + language;
				}

				string srtFileName = Path.GetFileNameWithoutExtension(ccFileName) + language;
				srtFileName = srtFileName + StringTable.StringTable.Get(10954);
				srtFileName = Path.Combine(Path.GetDirectoryName(ccFileName), srtFileName);

				// An existing subtitle file gets an index appended rather than being overwritten.
				if (File.Exists(srtFileName))
				{
					srtFileName = FileUtils.AppendIndexToFileName(srtFileName);
				}

				Google2SRTConverter.SaveToSrt(ccFileName, srtFileName);

				try
				{
					// A failed delete is only logged, so the temporary file can remain.
					File.Delete(ccFileName);
				}
				catch (Exception ex)
				{
					Log.Debug(StringTable.StringTable.Get(10966) + ex.ToString());
				}
			}
		}

		/// <summary>
		/// Handles completion for the item that TryFindSubItem finds from param and param2. One
		/// branch handles a multi item with a found sub-item, the other a single item. A multi item
		/// whose lastSubItem is null runs neither branch and goes straight to the later logging and
		/// statistics steps.
		/// </summary>
		private void HandleDownloadCompleted(ulong param, ulong param2)
		{
			// Re-posts the call with the same arguments to the UI thread and returns, so
			// everything below runs only on that thread.
			if (InvokeRequired)
			{
				VideoDownloadHelper.OnCompletedEventHandler handler = new VideoDownloadHelper.OnCompletedEventHandler(HandleDownloadCompleted);
				Invoke(handler, new object[] { param, param2 });
				return;
			}

			DliItem parentItem, lastSubItem;

			if (!TryFindSubItem(param, param2, out parentItem, out lastSubItem))
				return;

			DliItemInfo parentItems = parentItem.UserData as DliItemInfo;
			DliItemInfo items;
			string fileName;

			if (parentItem.IsMultiItem && lastSubItem != null)
			{
				items = lastSubItem.UserData as DliItemInfo;

				items.DownloadTime = GetTimeDifference(DateTime.Now, items.StartDownloadTime);
				items.DownloadSpeed = 0;
				// Multi sub-items are counted here for every outcome, but single items are counted
				// only on their two completion paths and not when queued for conversion.
				completedDownloadCount++;

				if (IsStatManagerReady())
					reportItemDownloadedState(lastSubItem.Duration > DurationThreshold);

				// With SkipDownloading on and the converted file already present, the item is
				// marked Completed and the method returns early, skipping the test logs and
				// statistics below.
				if (GetProvider().getBool(PropertyNames.SkipDownloading.ToString()) &&
					File.Exists(items.OutputFileNameAfterConversion))
				{
					lastSubItem.State = DliItem.ItemState.Completed;
					MarkDownloaded(lastSubItem);
					m_bShowOfferScreen = true;
					return;
				}

				// When supported, the name uses the preset extension (empty without a preset) and
				// the item's folder, or the provider default if that folder is empty. An index is
				// appended when overwriting is off and the file exists, and the conversion is
				// queued instead of completing the item.
				if (IsProgramSupported())
				{
					fileName = DownloadUtilities.BuildOutputFileName(GetProvider(), lastSubItem,
						GetSelectedPreset() != null ? GetSelectedPreset().Extension : "", parentItems.IndexToAddToFileName,
						true);

					var outputFolder = string.IsNullOrEmpty(parentItems.OutputFolder)
						? GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString())
						: parentItems.OutputFolder;

					fileName = Path.Combine(outputFolder, fileName);

					if (GetProvider().getBool(PropertyNames.OverrideExistingFiles.ToString()) == false && File.Exists(fileName))
					{
						fileName = FileUtils.AppendIndexToFileName(fileName);
					}

					items.OutputFileNameAfterConversion = FileUtils.MakeCorrectPathLenght(fileName);

					// The last argument is the negation of ConversionAfterDownload, and the fourth
					// is true only when a preset exists and its AudioFormat is -2.
					CreateConverter().addTask(items.OutputFileNameAfterDownloading,
						items.OutputFileNameAfterConversion, items,
						GetSelectedPreset() != null && GetSelectedPreset().AudioFormat == -2, !GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString()));
				}
				else
				{
					WriteExtraDebugLog(lastSubItem);

					if (GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
					{
						DownloadCaptionFiles(lastSubItem);
					}

					// Unlike a single item, a sub-item is not passed to UpdateItemView here.
					lastSubItem.State = DliItem.ItemState.Completed;
					MarkDownloaded(lastSubItem);
					ApplyArtworkToConversion(lastSubItem);
					m_bShowOfferScreen = true;

					WriteTestLog(lastSubItem, TestResult.DownloadingSuccess, true);
				}
			}
			else if (!parentItem.IsMultiItem)
			{
				parentItems.DownloadTime = GetTimeDifference(DateTime.Now, parentItems.StartDownloadTime);
				parentItems.DownloadSpeed = 0;

				if (IsStatManagerReady())
					reportItemDownloadedState(parentItem.Duration > DurationThreshold);

				if (GetProvider().getBool(PropertyNames.SkipDownloading.ToString()) &&
					File.Exists(parentItems.OutputFileNameAfterConversion))
				{
					m_bShowOfferScreen = true;
					completedDownloadCount++;
					parentItem.State = DliItem.ItemState.Completed;
					MarkDownloaded(parentItem);
					UpdateItemView(parentItem);
					return;
				}

				// Single items whose UrlType is 7601 or 7600 take the direct-completion path even
				// when IsProgramSupported is true.
				if (IsProgramSupported() && parentItems.UrlType != 7601 && parentItems.UrlType != 7600)
				{
					fileName = DownloadUtilities.BuildOutputFileName(GetProvider(), parentItem,
						GetSelectedPreset() != null ? GetSelectedPreset().Extension : "", -1,
						true);

					var outputFolder = string.IsNullOrEmpty(parentItems.OutputFolder)
						? GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString())
						: parentItems.OutputFolder;

					fileName = Path.Combine(outputFolder, fileName);

					if (GetProvider().getBool(PropertyNames.OverrideExistingFiles.ToString()) == false && File.Exists(fileName))
					{
						fileName = FileUtils.AppendIndexToFileName(fileName);
					}

					parentItems.OutputFileNameAfterConversion = FileUtils.MakeCorrectPathLenght(fileName);

					CreateConverter().addTask(parentItems.OutputFileNameAfterDownloading,
						parentItems.OutputFileNameAfterConversion, parentItems,
						GetSelectedPreset() != null && GetSelectedPreset().AudioFormat == -2, !GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString()));
				}
				else
				{
					WriteExtraDebugLog(parentItem);

					if (GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
					{
						DownloadCaptionFiles(parentItem);
					}

					m_bShowOfferScreen = true;
					completedDownloadCount++;
					parentItem.State = DliItem.ItemState.Completed;
					MarkDownloaded(parentItem);
					ApplyArtworkToConversion(parentItem);
					UpdateItemView(parentItem);
				}
			}

			// Runs only when the program is not supported. For a multi item it runs only on the
			// sub-item last in SubItems; with three sub-items, only the one at index 2 triggers
			// it.
			if (!IsProgramSupported() &&
				(!parentItem.IsMultiItem || parentItems.SubItems.IndexOf(lastSubItem) == parentItems.SubItems.Count - 1))
			{
				TestResult stepId = parentItem.IsMultiItem ? TestResult.ProcessCompleted : TestResult.DownloadingCompleted;

				if (CommandLineHelper.RemoveUrlAfterProcessing)
				{
					try
					{
						// A failed removal is caught and logged as a failed test step.
						RemoveItems(new List<DliItem> { parentItem });
						WriteTestLog(parentItem, stepId, true);
					}
					catch (Exception)
					{
						WriteTestLog(parentItem, stepId, false);
					}
				}
				else
				{
					WriteTestLog(parentItem, stepId, true);
				}
			}

			// Single items report with their original URL. Multi items report the sub-item in
			// detailed or summary form, depending on ExtendedStatistics.
			if (!IsStatManagerReady())
				return;

			if (!parentItem.IsMultiItem)
			{
				reportItemDownloadedWithUrl(parentItems.UrlType, parentItems.OriginalUrl);
				return;
			}

			if (lastSubItem == null)
				return;

			items = lastSubItem.UserData as DliItemInfo;

			if (ExtendedStatistics)
			{
				reportItemDownloadedDetailed(items.UrlType, (long)items.TotalSize, items.OriginalUrl);
			}
			else
			{
				statistics_onMediaItemDownloaded(items.UrlType, (long)items.TotalSize);
			}
		}

		/// <summary>
		/// Converter callback that stores the final file name, with no null check on userData.
		/// </summary>
		private void SetConvertedFileName(object userData, string fileName)
		{
			DliItemInfo items = userData as DliItemInfo;
			items.OutputFileNameAfterConversion = fileName;
		}

		/// <summary>
		/// Ignores a param2 that is not a DliItemInfo; otherwise records the converter's id and the
		/// conversion start time.
		/// </summary>
		private void FlvConvert_OnStarted(ulong param, object param2)
		{
			DliItemInfo items = param2 as DliItemInfo;

			if (items == null)
				return;

			items.ConversionId = param;
			items.StartConversionTime = DateTime.Now;
		}

	}
}
