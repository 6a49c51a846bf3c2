/*
 * Handles the main form's download list: it stops all download work and deletes output files,
 * writes tag fields into each item's ConversionInfo, and syncs the autostart registry entry with
 * settings. It also prepares playlist output folders and counts queued and unqueued items. Each
 * list item keeps its DliItemInfo in UserData, and the tag data lives in ConvItem.Info as a
 * ConversionInfo. CollectConversionInfos and AssignConversionInfos walk items in the same order,
 * so infos collected by one can be written back by position with the other.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using AlnoZa.AppFxApi;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.Controls;
using DownloadHelpers;

namespace FreeAllDownload {
	public partial class Main : DvsMain {

		/// <summary>
		/// The helpers, the cleanup timer and the worker thread are shut down before the connection
		/// state is reset and saved, and before the output and temporary files in the configured
		/// output folder are deleted.
		/// </summary>
		private void StopDownloads() {
			if(Log.IsTraceEnabled) Log.Trace("StopDownloads");
			isTrialExpired=true;
			if(downloadHelper!=null) {
				downloadHelper.Close();
			}
			if(detectHelper!=null) {
				detectHelper.Close();
			}
			cleanupTimer.Dispose();
			if(workerThread!=null && workerThread.IsAlive) {
				workerThread.Abort();
			}
			connectionInfo.Reset();
			StartDownloadThread();
			connectionInfo.SaveState();
			DownloadUtilities.DeleteOutputFiles(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()), true);
			DownloadUtilities.DeleteTemporaryFiles(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()), true);
			UpdateAutoStart();
			// The returned sleep state is only logged.
			int sleepState = SysUtils.ActivateSystemSleep();
			Log.Debug("ActivateSystemSleep: " + sleepState);
		}

		/// <summary>
		/// Tags every list item and every sub-item listed in SubItems, checked or not. Title is the
		/// item's own title when UseYTTitle is on and empty otherwise; Year is the current year
		/// when WriteCurrentYearToTags is on and empty otherwise.
		/// </summary>
		private void ApplyTagsToItems() {
			ConversionInfo checkedItem = null, checkedItem1 = null;
			foreach (DliItem item in downloadList.Items) {
				if (item.IsMultiItem && ((DliItemInfo)item.UserData).SubItems != null)
					foreach (DliItem treeItem in ((DliItemInfo)item.UserData).SubItems)
						if (((DliItemInfo)treeItem.UserData).ConvItem != null) {
							checkedItem = ((DliItemInfo)treeItem.UserData).ConvItem.Info as ConversionInfo;
							if (checkedItem != null) {
								checkedItem.Title = GetProvider().getBool(PropertyNames.UseYTTitle.ToString()) ? treeItem.Title : "";
								checkedItem.Year = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Now.Year.ToString() : "";
								checkedItem.AttachPicture = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());
							}
						}
				// A multi-item's own ConvItem is tagged as well as its sub-items.
				if (((DliItemInfo)item.UserData).ConvItem != null) {
					checkedItem1 = ((DliItemInfo)item.UserData).ConvItem.Info as ConversionInfo;
					if (checkedItem1 != null) {
						checkedItem1.Title = GetProvider().getBool(PropertyNames.UseYTTitle.ToString()) ? item.Title : "";
						checkedItem1.Year = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Now.Year.ToString() : "";
						checkedItem1.AttachPicture = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());
					}
				}
			}
		}

		/// <summary>
		/// With AutoNumberTracks on, three collected infos get tracks 1, 2 and 3 in list order;
		/// with it off, all three get 1.
		/// </summary>
		void NumberTracks() {
			AlnoZa.Utils.TagsFormStateData stateData;
			IList<DliItem> diChath = new List<DliItem>();
			foreach (DliItem value in downloadList.Items) {
				diChath.Add(value);
			}
			IList<ConversionInfo> source = CollectConversionInfos(diChath, out stateData);
			int autonumber = 1;
			using (IEnumerator<ConversionInfo> enumerator = ((IEnumerable<ConversionInfo>)source).GetEnumerator()) {
				while (enumerator.MoveNext()) {
					ConversionInfo value = enumerator.Current;
					value.Track = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString()) ? autonumber++ : 1; 
				}
			}
		}

		/// <summary>
		/// Only Completed or Ready items count. A multi-item contributes the infos of its checked
		/// sub-items, and any other item contributes its own info.
		/// </summary>
		IList<ConversionInfo> CollectConversionInfos(IList<DliItem> convItems, out AlnoZa.Utils.TagsFormStateData stateData) {
			if (Log.IsDebugEnabled) Log.Debug("SelectedItem = Dl2View.GetSelectedItem();");
			List<ConversionInfo> list = new List<ConversionInfo>();
			stateData = null;

			// stateData is set only for a single multi-item that has a ConvItem. Its existing
			// StateData object is updated in place from three settings; otherwise it stays null.
			if(convItems.Count == 1 && convItems[0].IsMultiItem && ((DliItemInfo)convItems[0].UserData).ConvItem != null) {
				stateData = ((DliItemInfo)convItems[0].UserData).ConvItem.StateData;
				stateData.AutoNumberTracks = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString());
				stateData.UseYear = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString());
				stateData.UseTitle = GetProvider().getBool(PropertyNames.UseYTTitle.ToString());
			}
							
			foreach(DliItem item in convItems) {
				if(item.State==DliItem.ItemState.Completed || item.State==DliItem.ItemState.Ready) {
					if(item.IsMultiItem) {
						foreach(DliItem treeItem in ((DliItemInfo)item.UserData).CheckedSubItems) {
							if(((DliItemInfo)treeItem.UserData).ConvItem!=null) {
								ConversionInfo checkedItem = ((DliItemInfo)treeItem.UserData).ConvItem.Info as ConversionInfo;
								if(checkedItem!=null) {
									list.Add(checkedItem);
								}
							}
						}
					} else {
						if(((DliItemInfo)item.UserData).ConvItem!=null) {
							ConversionInfo checkedItem1 = ((DliItemInfo)item.UserData).ConvItem.Info as ConversionInfo;
							if(checkedItem1!=null) {
								list.Add(checkedItem1);
							}
						}
					}
				}
			}
			return list;
		}
		
		/// <summary>
		/// Walks SelectedItems with no state filter and assigns infos by a running index, stopping
		/// once the infos run out. infos[0] is read first, so an empty list throws.
		/// </summary>
		void AssignConversionInfos(IList<ConversionInfo> infos, AlnoZa.Utils.TagsFormStateData stateData = null) {
			if(Log.IsDebugEnabled) Log.Debug("Form1_RemoveButtonClick");
			int index = 0;
			GetProvider().set(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString(), infos[0].AttachPicture);
			{
				foreach(DliItem value in downloadList.SelectedItems) {
					if(value.IsMultiItem) {
						foreach(DliItem info in ((DliItemInfo)value.UserData).CheckedSubItems) {
							if(index < infos.Count) (info.UserData as DliItemInfo).ConvItem.Info = infos[index++];
						}
						// Each multi-item gets its own copy of stateData, made through the copy
						// constructor, not a shared reference.
						if(stateData!=null) {
							((DliItemInfo)value.UserData).ConvItem.StateData = new AlnoZa.Utils.TagsFormStateData(stateData);
						}
					} else if(index < infos.Count)
						(value.UserData as DliItemInfo).ConvItem.Info = infos[index++];
				}
			}
		}

		/// <summary>
		/// The extender is notified first, and then its Cancel value is read. A null value gives
		/// false, and a DummyExtender is never asked at all.
		/// </summary>
		void CheckCancelRequested(out bool result) {
			result = false;
			appExtender.DoAction(AlnoZa.AppFxApi.Defs.ACT.OnMainAction, this, null, null, null);
			if(!(appExtender is AlnoZa.AppFxApi.DummyExtender)) {
				var b = appExtender.Get(AlnoZa.AppFxApi.Defs.PN.Cancel);
				result = b != null ? (bool)b : false;
			}
		}

		/// <summary>
		/// Adds the startup value, named Id and holding the executable path from the first
		/// command-line argument, when the read entry is empty and AutoStart is on. It deletes that
		/// value when the entry exists and AutoStart is off.
		/// </summary>
		void UpdateAutoStart() {
			string startDat = Regedit.ReadString(false, AlnoZa.Utils.Programs.STARTUP_REG_KEY, appAsmName, "");
			bool autoStart = GetProvider().Get(AlnoZa.AppFxApi.Defs.PN.AutoStart.ToString(), false);
			if (string.IsNullOrEmpty(startDat) && autoStart) {
				Regedit regedit = new Regedit(AlnoZa.Utils.Programs.STARTUP_REG_KEY);
				regedit.Open(true);
				regedit.SetValue(Id, Environment.GetCommandLineArgs()[0]);
			}
			if (!string.IsNullOrEmpty(startDat) && !autoStart) {
				Regedit regedit1 = new Regedit(AlnoZa.Utils.Programs.STARTUP_REG_KEY);
				regedit1.Open(true);
				regedit1.DeleteValue(Id, false);
			}
		}

		#region Playlist Folders
		/// <summary>
		/// Only Ready items with item info are handled.
		/// </summary>
		void PrepareOutputFolder(DliItem item, string outputFolder) {
			DliItemInfo itemInfo;
			string subItemFolder;
			if(Log.IsDebugEnabled) Log.Debug("PlaylistItemDownloadStarted ");

			if(item.State != DliItem.ItemState.Ready) return;
			if(!DownloadUtilities.TryGetItemInfo(item, out itemInfo)) return;

			subItemFolder = FileUtils.MakeSafeName(item.Title);
			// For example, a safe title of " Mix. " becomes the folder name "Mix".
			subItemFolder = subItemFolder.Trim(" .".ToCharArray());
			string itemFolder = outputFolder;
			// Only multi-items get a subfolder, and only when CreateFolderForPlaylist is on.
			// Single items use outputFolder directly.
			if(item.IsMultiItem && GetProvider().getBool(PropertyNames.CreateFolderForPlaylist.ToString())) { itemFolder = Path.Combine(outputFolder, subItemFolder); }
			ResolveOutputFolder(itemFolder);
			itemInfo.OutputFolder = itemFolder;
			if(!item.IsMultiItem) return;

			// Only sub-items whose info was detected successfully inherit the folder.
			foreach(DliItem subitem in itemInfo.SubItems) {
				DliItemInfo subItemInfo;
				if(DownloadUtilities.TryGetItemInfo(subitem, out subItemInfo) && subItemInfo.InfoDetectedSuccessfully) {
					subItemInfo.OutputFolder = itemInfo.OutputFolder;
				}
			}
		}
		#endregion Playlist Folders

		#region Statistics
		/// <summary>
		/// Returns counts in the order notStarted, scheduled, notStartedMulti, scheduledMulti. For
		/// example, 5 list items with 2 queued, one of them a multi-item, and 1 multi-item unqueued
		/// give (2, 1, 1, 1).
		/// </summary>
		DownloadStatistics GetDownloadStatistics() {
			if(Log.IsDebugEnabled) Log.Debug("Main:GetDownloadStatistics is correct???/n" +
				"enough for furhet checking = Dl2View.SelectedItems;");

			int dNotStartedMulti = 0;
			int dNotStarted = 0;
			int dScheduledMulti = 0;
			int dScheduled = 0;

			foreach(DliItem item in downloadList.Items) {
				// Queued items are skipped here so that none is counted twice. The second loop
				// counts every queue item, even one no longer in the list.
				if(connectionInfo.QueueItems.Contains(item)) continue;
				if(!item.IsMultiItem) {
					dNotStarted++;
				} else {
					dNotStartedMulti++;
				}
			}
			foreach(DliItem item in connectionInfo.QueueItems) {
				if(!item.IsMultiItem) {
					dScheduled++;
				} else {
					dScheduledMulti++;
				}
			}
			return new DownloadStatistics(dNotStarted, dScheduled, dNotStartedMulti, dScheduledMulti);
		}
		#endregion Statistics
	}
}
