/*
 * Removes download items and builds playlist sub-items for the main window. RemoveItems decides
 * which items go, clears helper queues for a remove-all, then calls RemoveItem per item and
 * restores selection, sleep state and timers. RemoveItem withdraws one item from the download,
 * detect and converter helpers and from every list it sits in. AddPlaylistItems parses
 * "||"-separated entries into checked sub-items under the playlist, hands them to
 * ProcessSubItemsInThread on a new thread, and then either queues them for detection or, in fast
 * test-log mode, writes a test result. ApplyConversionSettings gives each item its conversion
 * defaults once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DownloadHelpers;
using AlnoZa.AdsHelper;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.SlibPinv;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.TroubleShooter;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;
using TagAdapterLib;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Pauses the given item if it is downloading, or every downloading item when null, then
		/// refreshes menus and buttons.
		/// </summary>
		private void UpdateDownloadingItems(DliItem e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("(Main)[ItemView] Update item in view role 1");
			}
			LogItemInfo("(Main)[ItemView] Update item in view", e);

			if (e != null)
			{
				if (e.State == DliItem.ItemState.Downloading)
				{
					PauseDownload(e);
				}
			}
			else
			{
				foreach (DliItem item in downloadList.Items)
				{
					if (item.State == DliItem.ItemState.Downloading)
					{
						PauseDownload(item);
					}
				}
			}

			UpdateMenuItems();
			UpdateButtons();

			if (Log.IsDebugEnabled)
			{
				Log.Debug("(Main)[ItemView] Update item in view role 2");
			}
		}

		/// <summary>
		/// With batchMode true the helper tasks are left alone, because RemoveItems has already
		/// cleared every helper queue for a remove-all.
		/// </summary>
		private void RemoveItem(DliItem e, bool batchMode = false)
		{
			LogItemInfo("[ItemView] Remove item: ", e);

			DliItemInfo itemInfo = e.UserData as DliItemInfo;
			if (DownloadUtilities.TryGetItemInfo(e, out itemInfo))
			{
				// A playlist still in the Opening state is being parsed, so parsing is stopped
				// before the item goes.
				if (e.Kind == DliItem.ItemKind.Playlist && e.State == DliItem.ItemState.Opening)
				{
					dlhpr.stopParsingPlaylist(null);
				}
			}

			if (!GetProvider().getBool(PropertyNames.SaveCover.ToString()))
				ReleaseNativeObject(e);
			ShowNotice(e);

			if (!batchMode)
			{
				if (!CreateDownloadHelper().IsFinished)
					CreateDownloadHelper().RemoveTask(e, false);

				if (!CreateDetectHelper().IsFinished)
					CreateDetectHelper().RemoveTask(e, false);

				if (!CreateConverter().isFinished)
				{
					// A multi-item owns one converter task per checked sub-item, so those
					// sub-items' UserData are removed together and the converter is restarted for
					// the tasks that remain.
					if (e.IsMultiItem)
					{
						List<object> tasks = new List<object>();
						foreach (DliItem subItem in itemInfo.CheckedSubItems)
						{
							tasks.Add(subItem.UserData);
						}
						CreateConverter().removeTasks(tasks);
						CreateConverter().start();
					}
					else
					{
						CreateConverter().removeTask(e.UserData);
					}
				}
			}

			if (e.State == DliItem.ItemState.Opening)
			{
				StopPlaylistParser(e);
			}

			downloadList.Items.Remove(e, batchMode);
			downloadList.Refresh(true);

			connectionInfo.QueueItems.Remove(e);
			connectionInfo.LoadedItems.Remove(e);

			// The current item becomes the last queued item, and is cleared if that item is no
			// longer in the list.
			connectionInfo.CurrentItem = connectionInfo.QueueItems.Count == 0 ? null : connectionInfo.QueueItems[connectionInfo.QueueItems.Count - 1];
			if (!downloadList.Items.Contains(connectionInfo.CurrentItem as DliItem))
			{
				connectionInfo.CurrentItem = null;
			}

			pendingItems.Remove(e);
			collectedItems.Remove(e);
			pendingItems2.Remove(e);

			// Removing an item can leave only conversions to do, so the converter is started once
			// downloads are finished and conversion after download is on.
			if (CreateDownloadHelper().IsFinished
				&& IsProgramSupported()
				&& GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString())
				&& CreateConverter().isQueuedTasks())
			{
				CreateConverter().start();
			}
		}

		private void RemoveItems(IList<DliItem> itemsToRemove)
		{
			Log.Debug("Removing of items request has been received");

			// A null list means remove all: helper queues are cleared here and each RemoveItem
			// call then runs in batch mode.
			bool queuesCleared = null == itemsToRemove;
			if (null == itemsToRemove)
			{
				LogItemInfo("[Queue] Remove all items", null);
				if (!CreateDownloadHelper().IsFinished)
				{
					CreateDownloadHelper().RemoveAllTasks();
				}
				if (!CreateDetectHelper().IsFinished)
				{
					CreateDetectHelper().RemoveAllTasks();
				}
				if (!CreateConverter().isFinished)
				{
					CreateConverter().removeAllTasks();
				}

				itemsToRemove = new List<DliItem>();
				// Items still in QueueItems are kept; only the others are removed.
				foreach (DliItem item in downloadList.Items)
				{
					if (!connectionInfo.QueueItems.Contains(item))
						itemsToRemove.Add(item);
				}
			}

			if (itemsToRemove.Count == 0)
				return;

			int focusedIdx = -1;
			// The index of the last entry to remove is kept so selection can return near it. E.g.
			// removing entries at indexes 3 and 4 of a 5-item list gives 4, which is clamped below
			// to 2, the new last index.
			if (itemsToRemove.Count > 1 || downloadList.SelectedItems.Contains(itemsToRemove[0]))
				focusedIdx = downloadList.Items.IndexOf(itemsToRemove[itemsToRemove.Count - 1]);

			// The list is hidden during the loop so the removals do not redraw item by item.
			downloadList.ShowItems(false);
			foreach (DliItem item in itemsToRemove)
			{
				RemoveItem(item, queuesCleared);
			}
			downloadList.ShowItems(true);

			downloadList.Refresh(true);
			// A focused list keeps its own focused index; otherwise the saved index is used.
			if (downloadList.Focused && downloadList.FocusedIndex >= 0)
			{
				downloadList.SelectItem(downloadList.Items[downloadList.FocusedIndex]);
			}
			else if (downloadList.Items.Count != 0 && focusedIdx >= 0)
			{
				if (focusedIdx >= downloadList.Items.Count)
					focusedIdx = downloadList.Items.Count - 1;
				downloadList.SelectItem(downloadList.Items[focusedIdx]);
			}

			UpdateButtons();

			// A visible stop button means work is still running; otherwise system sleep is allowed
			// again.
			actionsPending = stopButton.Visible;
			if (!actionsPending)
			{
				int res = SysUtils.ActivateSystemSleep();
				Log.Debug("canceling, resetting sleep state flags: " + res);
			}
			UpdateEmptyState();

			StartDownloadThread();

			// An empty list turns the auto-save timer on.
			if (downloadList.Items.Count == 0)
			{
				autoSaveTimer.Enabled = true;
			}

			GC.Collect();
			Log.Debug("End of DeleteItems()");
		}

		private void OnIdleTimerTick(object sender, EventArgs e)
		{
			// Stops the timer that raised this tick before posting the application event.
			this.stopActivityTimer(sender as Timer, false);
			this.postApplicationEvent();
		}

		/// <summary>
		/// Removes the matching item from the list only; the helper queues and connection lists are
		/// not touched here.
		/// </summary>
		private void RemoveItemById(ulong e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Start DeleteScheduled");
			}
			if (this.TryFindItemById(e, out var item))
			{
				downloadList.Items.Remove(item, false);
				UpdateEmptyState();
			}
		}

		/// <summary>
		/// Returns at once if the item already has a conversion item, so its settings are built
		/// only once.
		/// </summary>
		private void ApplyConversionSettings(DliItem i)
		{
			DliItemInfo itemInfo = i.UserData as DliItemInfo;
			if (itemInfo.ConvItem != null)
				return;

			var taskData = new TagsFormStateData();
			var cinfo = new ConversionInfo();

			// The item title is used only when UseYTTitle is on, and the current year only when
			// WriteCurrentYearToTags is on; otherwise both stay empty.
			cinfo.Title = (GetProvider().getBool(PropertyNames.UseYTTitle.ToString()) ? i.Title : "");
			cinfo.AttachPicture = GetProvider().getBool(Defs.PN.AddArtwork.ToString());
			cinfo.Comment = GetProvider().getString(Defs.PN.DefaultComment.ToString());
			cinfo.Year = (GetProvider().getBool(Defs.PN.WriteCurrentYearToTags.ToString()) ? GetCurrentTime().Year.ToString() : "");
			cinfo.Track = 1;

			itemInfo.ConvItem = new ConversionItem("", "", cinfo, null, taskData);
		}

		private void AddPlaylistItems(DliItem e, IList<string> urls, Image pl)
		{
			DliItemInfo itemInfo;
			if (!DownloadUtilities.TryGetItemInfo(e, out itemInfo))
			{
				return;
			}

			int prefQuality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
			itemInfo.DefaultFormatForPlaylist = prefQuality;
			string playlistTitle = FileUtils.MakeSafeName(e.Title);
			// Trailing underscores left by MakeSafeName are trimmed, so "Mix__" gives a folder
			// named "Mix".
			playlistTitle = playlistTitle.TrimEnd("_".ToCharArray());
			itemInfo.OutputFolder = (GetProvider().getBool(PropertyNames.CreateFolderForPlaylist.ToString()) ? Path.Combine(GetProvider().getString(Defs.PN.OutputFolder.ToString()), playlistTitle) : GetProvider().getString(Defs.PN.OutputFolder.ToString()));

			ApplyConversionSettings(e);

			DliItemInfo itemInfo1 = (DliItemInfo)e.UserData;

			for (int i = 0; i < urls.Count; i++)
			{
				string url = urls[i];

				List<string> separators = new List<string> { "||" };
				// Each entry holds fields split on "||": index 0 the video id or address, 1 the
				// title, 2 the duration, 3 the thumbnail. Missing trailing fields are skipped.
				List<string> arr = new List<string>(url.Split(separators.ToArray(), StringSplitOptions.None));

				DliItem newItem = new DliItem(DliItem.ItemKind.Video);

				// For these three UrlType values the first field is used as the address as it is;
				// for any other type it is passed to yt.makeVideoUrl.
				if (itemInfo1.UrlType == 7602
					|| itemInfo1.UrlType == 7701
					|| itemInfo1.UrlType == 7110)
				{
					newItem.Url = arr[0];
				}
				else
				{
					newItem.Url = yt.makeVideoUrl(arr[0], false);
				}

				if (arr.Count > 1)
					newItem.Title = arr[1];

				int tmp;
				// The duration is set only if it parses as a positive integer; "0" or "abc" leaves
				// it unset.
				if (arr.Count > 2 && Int32.TryParse(arr[2], out tmp) && tmp > 0)
					newItem.Duration = tmp;

				if (arr.Count > 3)
					newItem.ThumbnailUrl = (arr[3].StartsWith("file://") ? "file://" : "") + arr[3];
				newItem.State = DliItem.ItemState.Ready;
				newItem.Thumbnail = null;

				// Sub-items are marked as detected, in full download mode, part of a playlist and
				// linked to the parent by ParentId, with a 1-based VideoIndex matching their
				// position in urls.
				DliItemInfo itemInfo2 = new DliItemInfo();
				newItem.UserData = itemInfo2;
				newItem.Checked = true;
				itemInfo2.BelongsToPlaylist = true;
				itemInfo2.FullDownloadMode = true;
				itemInfo2.InfoDetectedSuccessfully = true;
				itemInfo2.OutputFolder = itemInfo.OutputFolder;
				itemInfo2.VideoIndex = i + 1;
				itemInfo2.ParentId = itemInfo.Id;

				itemInfo.AddSubItem(newItem);

				ApplyConversionSettings(newItem);
			}

			// VideoCount is 0 when SubItems is null, and every sub-item starts checked, so the
			// checked count equals it.
			e.VideoCount = itemInfo.SubItems?.Count ?? 0;
			e.CheckedVideoCount = e.VideoCount;
			e.Duration = (int)itemInfo.SelectedVideosDuration;
			((DliItemInfo)e.UserData).ItemsReadyToDownload = false;
			System.Threading.Thread th = new System.Threading.Thread(ProcessSubItemsInThread);
			th.Start(e);

			// In fast mode with test logs on, no detection tasks are queued. The result is logged,
			// the playlist is removed if requested, and the app exits when nothing is active.
			if (GetProvider().get<int>(PropertyNames.EnableTestLogs.ToString()) == 1
				&& CommandLineHelper.Fast)
			{
				var testCaseResult = TestResult.DetectionSuccess;

				if (CommandLineHelper.RemoveUrlAfterProcessing)
				{
					try
					{
						RemoveItems(new List<DliItem> { e });
						WriteTestLog(e, testCaseResult, true);
					}
					catch (Exception)
					{
						WriteTestLog(e, testCaseResult, false);
					}
				}
				else
				{
					WriteTestLog(e, testCaseResult, true);
				}

				if (!HasActiveItems() && CommandLineHelper.Exit)
				{
					Application.Exit();
				}
			}
			else
			{
				// Outside test mode each sub-item is queued on the detect helper.
				foreach (DliItem d in itemInfo.SubItems)
				{
					CreateDetectHelper().AddTask(d, VideoDownloadHelper.Mode.Detect);
				}
			}
		}

		private void ProcessSubItemsInThread(object arg)
		{
			Log.Debug("addTaskThreadProc -> 1");

			// Runs on its own thread. The lock on cachedState serializes it with other code
			// locking the same object.
			lock (cachedState)
			{
				DliItem item = arg as DliItem;

				if (null != item)
				{
					DliItemInfo iteminfo = item.UserData as DliItemInfo;
					List<DliItem> temp = new List<DliItem>();
					// Iterates a copy of SubItems, so later changes to the list do not disturb the
					// loop.
					temp.AddRange(iteminfo.SubItems);

					foreach (DliItem subItem in temp)
					{
						// WaitOne(0) only checks the exit event without blocking, so the loop
						// stops soon after exit is requested or the parent item leaves the list.
						if (appExitRequestedEvent.WaitOne(0, false))
							break;

						if (!downloadList.Items.Contains(item))
							break;

						ReleaseResource(subItem);
					}
				}
			}

			Log.Debug("[DownloadMgr] Add task flow has been finished");
		}
	}
}
