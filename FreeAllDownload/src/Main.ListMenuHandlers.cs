/*
 * Event handlers for the download list's menu and toolbar commands. Most read the current
 * selection in downloadList and either join item URLs or titles into newline-separated text (for
 * the clipboard, LoadUrlList or an export file), open items in the browser or shell, or pass the
 * selection to the removal, pause, cancel and retry helpers. The list's selection and focus are
 * the only state they share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using DiagProcessStartInfo = System.Diagnostics.ProcessStartInfo;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Builds a newline-joined list of the selected URLs, with a separator only between
		/// entries, so items "a" and "b" give "a", line break, "b". LoadUrlList then receives the
		/// list with every flag false.
		/// </summary>
		void DownloadSelectedUrls(object sender, EventArgs e){

			if(downloadList.SelectedItems.Count == 0)
				return;
			string sMediaUrls = string.Empty;
            foreach (DliItem item in downloadList.SelectedItems)
			{
				if(!string.IsNullOrEmpty(sMediaUrls))
					sMediaUrls += Environment.NewLine;
				sMediaUrls += item.Url;
			}

			LoadUrlList(sMediaUrls, false, false, false, false, false);
		}
		void CopySelectedTitles(object sender, EventArgs e){

			if(downloadList.SelectedItems.Count == 0)
				return;
			// Any exception, including a clipboard failure, is caught and ignored, so the command
			// does nothing visible.
			try{
				string sMediaTitles = "";
                foreach (DliItem item in downloadList.SelectedItems)
				{
					if(!string.IsNullOrEmpty(sMediaTitles))
                        sMediaTitles += Environment.NewLine;
					sMediaTitles += item.Title;
				}
				Clipboard.SetText(sMediaTitles);
			}catch(Exception){}
		}
		void CopySelectedUrls(object sender, EventArgs e){

			if(downloadList.SelectedItems.Count == 0)
				return;
			try{
				string sMediaPath = "";
                foreach (DliItem item in downloadList.SelectedItems)
				{
					if(!string.IsNullOrEmpty(sMediaPath))
						sMediaPath += Environment.NewLine;
					sMediaPath += item.Url;
				}
				Clipboard.SetText(sMediaPath);
			}catch(Exception){}
		}
		void OpenSelectedInBrowser(object sender, EventArgs e){
			if(downloadList.SelectedItems.Count == 0)
				return;
            foreach (DliItem item in downloadList.SelectedItems)
			{
				string s = item.Url;

				// An empty URL returns from the whole handler, so later selected items are not
				// opened.
				if(string.IsNullOrEmpty(s))
					return;

				// A nonzero result from OpenUrlInBrowser is logged as an unsupported URL, and the
				// loop moves on to the next item.
				if(NetUtils.OpenUrlInBrowser(s) != 0)
					Log.Error("The URL " + s + " is not supported by Web-browser");
			}
		}
		void OpenDownloadedFile(object sender, EventArgs e){
			if(downloadList.SelectedItems.Count == 0)
				return;
            foreach (DliItem item in downloadList.SelectedItems)
			{
				// The converted file is played when it exists; the downloaded one is often deleted after conversion.
				string sFileName = File.Exists((item.UserData as DliItemInfo).OutputFileNameAfterConversion) ? (item.UserData as DliItemInfo).OutputFileNameAfterConversion : (item.UserData as DliItemInfo).OutputFileNameAfterDownloading;
				// If the chosen name is empty, the handler returns and the remaining selected
				// items are skipped.
				if(string.IsNullOrEmpty(sFileName))
					return;
				DiagProcessStartInfo info = new DiagProcessStartInfo(sFileName);
                info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;
				System.Diagnostics.Process.Start(info);
			}
		}
		void HandleItemViewEdit(object sender, EventArgs m){
			if(downloadList.IsEditing)
				return;
			// Selected items are removed together and the method returns early. Otherwise only the
			// focused item is removed, with -1 meaning no item is focused, and the empty state is
			// refreshed afterwards.
			if(downloadList.SelectedItems.Count != 0){
				RemoveItems(downloadList.SelectedItems);
				return;
			}
			int iIndex = downloadList.FocusedIndex;
			if(iIndex != -1)
				RemoveItem(downloadList.Items[iIndex], false);
			UpdateEmptyState();
		}
		void ClearSelectedItems(object sender, EventArgs m){ RemoveItems(null); }
		void OnDeleteItemsClick(object sender, EventArgs m){
			// With no selection, this updates the downloading items and resumes paused ones.
			// Otherwise it pauses only the selection.
			if(downloadList.SelectedItems.Count == 0){
				UpdateDownloadingItems(null);
				ResumePausedItems();
				return;
			}
			PauseSelectedItems(sender, m);
		}
		void HandleListChanged(object sender, EventArgs m){

			// With no selection, this stops paused items. Otherwise it cancels the selection.
			if(downloadList.SelectedItems.Count == 0){
				StopPausedItems(null);
				return;
			}
			CancelSelectedItems(sender, m);
		}
		void ExportUrlList(object sender, EventArgs m){
			int i;
			if (DialogResult.OK == saveFileDialog.ShowDialog(this))
			{
				i = downloadList.Items.Count;
				System.Text.StringBuilder sbMediaUrls = new StringBuilder();
				// The loop counts down from the last item, so the file lists URLs in reverse
				// display order. WriteLine then adds one more line break after the final "\r\n".
				while(--i >= 0)
				{
					sbMediaUrls.AppendFormat("{0}\r\n", downloadList.Items[i].Url);
				}
				StreamWriter oStream = new StreamWriter(saveFileDialog.FileName);
				oStream.WriteLine(sbMediaUrls.ToString());
				oStream.Close();
				sbMediaUrls.Length = 0;
				sbMediaUrls.Capacity = 0;
				sbMediaUrls = null;
			}
		}
		void ImportUrlList(object sender, EventArgs m){

			if (DialogResult.OK == importFileDialog.ShowDialog(this))
				ProcessPath(importFileDialog.FileName, false, false);
		}
		void OnStartDownloadClick(object sender, EventArgs m){
			RefreshItemList(true);
		}
		void OnStopDownloadClick(object sender, EventArgs m){
			StartDownloadThread();
		}
		void QueueFirstItem(object sender, EventArgs m){
			DliItem item = downloadList.Items[0];
			if(!ShowBrowserPrompt())
				return;
			// The URL of the first item is kept on the timer's Tag before the item is removed from
			// the list.
			pollTimer.Tag = item.Url;
			pollTimer.Start();
			RemoveItems(new List<DliItem>() { item });
			ShowWaitForm();
		}
		void RetryFailedDownloads(bool flag = false){
			// Failed items are queued again unless their LastError is 4003. A multi-item is queued
			// once, as the parent, as soon as one qualifying failed sub-item is found, and the
			// break stops the check there.
			VideoDownloadHelper.Mode mode = VideoDownloadHelper.Mode.ReDownloadOnlyFailed;
			foreach(DliItem item in downloadList.Items){
				DliItemInfo ii = item.UserData as DliItemInfo;
				if(!item.IsMultiItem){
					if(item.State == DliItem.ItemState.Failed && ii.LastError != 4003u)
						CreateDownloadHelper().AddTask(item, mode, -1);
				} else if(ii != null && ii.SubItems != null && ii.SubItems.Count > 0){
					foreach(DliItem subItem in ii.SubItems){
						if(subItem.State == DliItem.ItemState.Failed && (subItem.UserData as DliItemInfo).LastError != 4003u){
							CreateDownloadHelper().AddTask(item, mode, -1);
							break;
						}
					}
				}
			}
		}
		void OnRetryFailedClick(object sender, EventArgs e)
		{
			RetryFailedDownloads(false);
		}
	}
}
