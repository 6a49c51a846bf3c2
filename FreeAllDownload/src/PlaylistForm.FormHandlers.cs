/*
 * Event handlers for the playlist form: these preselect sub-items whose output files are missing,
 * send failed URLs to a redownload callback, pass selected video items to a tags callback, and
 * unhook item update events when the form closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.YouTubeResources;
using AlnoZa.Presets;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		private void OnDownloadClick(object sender, EventArgs e)
		{
			// Nothing is reselected while the current item has no checked sub-item list.
			if ((currentItem.UserData as DliItemInfo).CheckedSubItems == null)
			{
				return;
			}
			string output = (currentItem.UserData as DliItemInfo).OutputFolder;
			foreach (DliItem item in (currentItem.UserData as DliItemInfo).SubItems)
			{
				// The output folder and file name are joined as plain strings, and the extension
				// is empty when no conversion preset is set.
				string str = output + DownloadUtilities.BuildOutputFileName(propsProvider, item, conversionPreset != null ? conversionPreset.Extension : "", (currentItem.UserData as DliItemInfo).IndexToAddToFileName, true);
				// Items whose file already exists are unchecked, so only missing files stay
				// selected.
				OnMainChechChangedInternal(item, !File.Exists(str));
			}
			UpdateSelectAllState();
		}

		private void NotifyFailedUrls(object sender, EventArgs e)
		{
			if (redownloadHandler != null)
			{
				foreach (DliItem item in currentItemInfo.SubItems)
				{
					if (item.State == DliItem.ItemState.Failed)
					{
						// The callback runs once for each failed item, in list order.
						redownloadHandler(item.Url);
					}
				}
			}
		}
		
		private void OnVideoItemsRequested(object sender, EventArgs e)
		{
			if (tagsHandler != null) {
				tagsHandler(GetSelectedVideoItems());
			}
		}
		
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			foreach (DliItem item in currentItemInfo.SubItems)
			{
				// Detaching here stops sub-items from calling the form's update handler after it
				// closes.
				item.FieldUpdatedEventHandler -= new EventHandler<FieldUpdatedEventArgs>(OnItemFieldUpdated);
			}
		}
		
		private void OnJumpToCurrentClick(object sender, EventArgs e)
		{
			downloadView.JumpToCurrent();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
