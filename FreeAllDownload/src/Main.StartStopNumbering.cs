/*
 * Starts, numbers, cleans up and resumes the items in the form's download list. ProcessDownloads
 * checks proxy authentication, gives file-name indexes through AssignFileNameIndexes, can number
 * tracks, then either adds one item or checks disk space and queues every convertible item through
 * QueueDownload. Both index methods share the running counter dialogHeight under a lock on
 * lastSelection, so numbering carries on across calls. ProcessDownloads turns system sleep off on
 * the first start and sets actionsPending; CleanupOutputFiles resets actionsPending from the stop
 * button's visibility and turns sleep back on when nothing is left running.
 */
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.SlibPinv;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ProcessDownloads(DliItem item)
		{
			Log.Info(StringTable.Get(12094));
			// When authentication is required, the run goes on only if CheckProxy succeeds or the
			// flag has been cleared in the meantime.
			if (bAuthRequired)
			{
				if (CheckProxy(false))
				{
					UpdateProxySettings();
				}
				else if (bAuthRequired)
				{
					return;
				}
			}
			LogItemInfo(StringTable.Get(12132), item);
			LogPresetInfo();
			List<DliItem> list = new List<DliItem>();
			// Indexes are assigned before any item is added or queued, so each output name already
			// has its number when work starts.
			AssignFileNameIndexes();
			if (GetProvider().getBool(Defs.PN.TagsEditingEnabled.ToString()))
			{
				NumberTracks();
			}
			if (item != null)
			{
				if (!CanConvertItem(item, true))
				{
					return;
				}
				AddItem(item);
			}
			else
			{
				// With no item given, every list item that passes CanConvertItem is marked pending
				// and collected, but nothing is queued until the disk space check passes.
				bool hasNewItems = false;
				foreach (DliItem current in downloadList.Items)
				{
					if (CanConvertItem(current, false))
					{
						EnqueueSubItems(current);
						hasNewItems = true;
						pendingItems.Add(current);
						RefreshItemStatus(current);
						list.Add(current);
					}
				}
				if (hasNewItems)
				{
					ulong requiredSpace;
					// On too little space, a message shows the required size and the output drive
					// root, and all tasks and partial files are cleaned up before returning.
					if (!HasEnoughDiskSpace(null, out requiredSpace))
					{
						MessageBox.Show(string.Format(((string)GetNotEnoughSpaceText()).Replace(StringTable.Get(12152), StringTable.Get(12160)), DownloadUtilities.FormatFileSize(requiredSpace, false), GetDirectoryRootPath(getOutputFolder())), GetMessageCaption(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						CleanupOutputFiles(null);
						return;
					}
					lock (setSystemProxyLocker)
					{
						if (list.Count > 0)
						{
							foreach (DliItem current2 in list)
							{
								QueueDownload(current2, false);
							}
						}
					}
				}
			}
			// Sleep is deactivated only on the transition into the pending state, so repeated
			// starts do not call it again.
			if (!actionsPending)
			{
				int result = SysUtils.DeactivateSystemSleep();
				Log.Debug(StringTable.Get(12166) + result);
			}
			actionsPending = true;
			UpdateMenuItems();
			UpdateButtons();
			Log.Debug(StringTable.Get(12234));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void QueueDownload(DliItem item, bool restart = false)
		{
			CreateDownloadHelper().AddTask(item, VideoDownloadHelper.Mode.Download, -1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AssignFileNameIndexes()
		{
			// The counter is read and written back inside the lock, so concurrent numbering cannot
			// hand out the same index twice.
			lock (lastSelection)
			{
				if (!GetProvider().getBool(PropertyNames.EnumerateOutputFileNames.ToString()))
				{
					return;
				}
				// Example: with a counter of 5, scanning from the bottom, a single Ready item gets
				// 5; a multi item with 3 checked videos then gets 6 and the counter becomes 9.
				int nextIndex = dialogHeight;
				// The list is walked from its last entry to its first, so lower entries receive
				// the smaller numbers.
				for (int i = downloadList.Items.Count - 1; i >= 0; i--)
				{
					DliItem item = downloadList.Items[i];
					if (item.State != DliItem.ItemState.Ready && item.State != DliItem.ItemState.PreReady)
					{
						continue;
					}
					DliItemInfo info = item.UserData as DliItemInfo;
					// Items that already have an index above zero keep it, so items numbered on an
					// earlier call are not renumbered.
					if (info.IndexToAddToFileName > 0)
					{
						continue;
					}
					if (item.IsMultiItem)
					{
						// With separate enumeration every multi item starts at 1 and the shared
						// counter does not advance; otherwise the counter advances by the item's
						// checked video count.
						if (GetProvider().getBool(PropertyNames.SeparateEnumeration.ToString()))
						{
							info.IndexToAddToFileName = 1;
						}
						else
						{
							info.IndexToAddToFileName = nextIndex;
							nextIndex += item.CheckedVideoCount;
						}
						// Sub items get their zero-based position, or with reverse enumeration
						// Count minus position minus 1, so three sub items get 2, 1, 0.
						foreach (DliItem subItem in info.CheckedSubItems)
						{
							(subItem.UserData as DliItemInfo).IndexToAddToFileName = GetProvider().getBool(PropertyNames.ReverseEnumeration.ToString()) ? info.CheckedSubItems.Count - info.CheckedSubItems.IndexOf(subItem) - 1 : info.CheckedSubItems.IndexOf(subItem);
						}
						continue;
					}
					info.IndexToAddToFileName = nextIndex++;
				}
				dialogHeight = nextIndex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AssignFileNameIndex(DliItem item)
		{
			lock (lastSelection)
			{
				if (!GetProvider().getBool(PropertyNames.EnumerateOutputFileNames.ToString()))
				{
					return;
				}
				// Applies the same rules as AssignFileNameIndexes to one item, but without the
				// state check or the already-indexed check.
				int nextIndex = dialogHeight;
				DliItemInfo info = item.UserData as DliItemInfo;
				if (item.IsMultiItem)
				{
					if (GetProvider().getBool(PropertyNames.SeparateEnumeration.ToString()))
					{
						info.IndexToAddToFileName = 1;
					}
					else
					{
						info.IndexToAddToFileName = nextIndex;
						nextIndex += item.CheckedVideoCount;
					}
					foreach (DliItem subItem in info.CheckedSubItems)
					{
						(subItem.UserData as DliItemInfo).IndexToAddToFileName = GetProvider().getBool(PropertyNames.ReverseEnumeration.ToString()) ? info.CheckedSubItems.Count - info.CheckedSubItems.IndexOf(subItem) - 1 : info.CheckedSubItems.IndexOf(subItem);
					}
				}
				else
				{
					info.IndexToAddToFileName = nextIndex++;
				}
				dialogHeight = nextIndex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupOutputFiles(DliItem item)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(12272));
			}
			LogItemInfo(StringTable.Get(12302), item);
			if (item != null)
			{
				CleanUpItem(item, true);
			}
			else
			{
				// With no item given, all download and conversion tasks are removed and the method
				// waits a second before deleting their files.
				CreateDownloadHelper().RemoveAllTasks();
				CreateConverter().removeAllTasks();
				Thread.Sleep(1000);
				foreach (DliItem current in downloadList.Items)
				{
					if (!DownloadUtilities.IsActiveState(current))
					{
						continue;
					}
					if (!current.IsMultiItem)
					{
						// Each delete has its own empty catch, so one failed delete does not stop
						// the cleanup of other files.
						try
						{
							DeleteFile((current.UserData as DliItemInfo).OutputFileNameAfterDownloading);
						}
						catch
						{
						}
						try
						{
							DeleteFile((current.UserData as DliItemInfo).OutputFileNameAfterConversion);
						}
						catch
						{
						}
					}
					else
					{
						DliItemInfo dliItemInfo = current.UserData as DliItemInfo;
						foreach (DliItem checkedSubItem in dliItemInfo.CheckedSubItems)
						{
							if (DownloadUtilities.IsActiveState(checkedSubItem))
							{
								try
								{
									DeleteFile((checkedSubItem.UserData as DliItemInfo).OutputFileNameAfterDownloading);
								}
								catch
								{
								}
								try
								{
									DeleteFile((checkedSubItem.UserData as DliItemInfo).OutputFileNameAfterConversion);
								}
								catch
								{
								}
							}
						}
						// For a multi item, the leftover output files in its own output folder are
						// also removed.
						DownloadUtilities.DeleteOutputFiles(dliItemInfo.OutputFolder, false);
					}
					RefreshItemProgress(current, 0uL);
				}
				// Finally, leftover output files in the configured output folder are removed.
				DownloadUtilities.DeleteOutputFiles(GetProvider().getString(Defs.PN.OutputFolder.ToString()), true);
			}
			UpdateMenuItems();
			UpdateButtons();
			// actionsPending stays true while the stop button is still visible, and then sleep is
			// not reactivated.
			actionsPending = stopButton.Visible;
			SetPresetComboEnabled(!stopButton.Visible);
			if (!actionsPending)
			{
				int result = SysUtils.ActivateSystemSleep();
				Log.Debug(StringTable.Get(12314) + result);
			}
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(12378));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StopActiveTasks()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(12408));
			}
			IList<DliItem> activeItems = new List<DliItem>();
			foreach (DliItem current in downloadList.Items)
			{
				// Only Downloading, Paused, Converting and Processing items are collected first,
				// so their states are updated before the download helper is stopped.
				if (current.State == DliItem.ItemState.Downloading || current.State == DliItem.ItemState.Paused || current.State == DliItem.ItemState.Converting || current.State == DliItem.ItemState.Processing)
				{
					activeItems.Add(current);
				}
			}
			foreach (DliItem activeItem in activeItems)
			{
				UpdateItemState(activeItem, true);
			}
			CreateDownloadHelper().Stop();
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(12442));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StopPausedItems(DliItem item)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(12476));
			}
			LogItemInfo(StringTable.Get(12510), item);
			// A single given item is resumed only if it is Paused; with no item, every Paused item
			// in the list is resumed.
			if (item != null)
			{
				if (item.State == DliItem.ItemState.Paused)
				{
					ResumeDownload(item);
				}
			}
			else
			{
				foreach (DliItem current in downloadList.Items)
				{
					if (current.State == DliItem.ItemState.Paused)
					{
						ResumeDownload(current);
					}
				}
			}
			UpdateMenuItems();
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(12526));
			}
		}
	}
}
