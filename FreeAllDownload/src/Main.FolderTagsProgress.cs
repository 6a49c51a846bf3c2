/*
 * Handles the download list's commands in the main window: writing conversion info for finished
 * items after their tags are edited, opening or choosing output folders, showing statistics,
 * drawing preset combo rows and reporting overall progress. OnConvertClicked checks the selection,
 * shows the tags form, applies the chosen tags, then passes a copy of the selection to
 * ConvertCompletedItems on a new thread. UpdateProgress counts finished entries among active or
 * pending items and caps the percentage at 100. LayoutControls places the header buttons from
 * right to left, starting at the folder link.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;
using locMgr = AlnoZa.Utils.LocaleManager;
using System.Threading;
using AlnoZa.AppFx;
using AlnoZa.SlibPinv;
using DownloadHelpers;

namespace FreeAllDownload {
	public partial class Main : DvsMain {

		// --------------------------------------------------------------------------

		void ConvertCompletedItems(object sender) {
			// The thread start argument is the List<DliItem> copy made in OnConvertClicked.
			// Multi-items are expanded into all their sub-items, and any item without a ConvItem
			// is skipped.
			IList<DliItem> items = sender as IList<DliItem>;
			DvsMain.Log.Debug("OnReencodeItemClick");

			foreach (DliItem dlItem in items) {
				if (dlItem.IsMultiItem) {
					foreach (DliItem item in (dlItem.UserData as DliItemInfo).SubItems) {
						ConversionItem convItem = (item.UserData as DliItemInfo).ConvItem;
						if (convItem != null)
							WriteConversionInfoFile(convItem);
					}
				} else {
					ConversionItem convItem = (dlItem.UserData as DliItemInfo).ConvItem;
					if (convItem != null)
						WriteConversionInfoFile(convItem);
				}
			}
			DvsMain.Log.Debug("OnReencodeItemClick exit");
		}

		void OnConvertClicked(object sender, EventArgs e) {
			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("Showing dialog");

			// A single selected item that is not Completed stops the command with a message, while
			// an empty selection passes this check.
			bool allCompleted = true;
			foreach (DliItem item in downloadList.SelectedItems) {
				if (item.State != DliItem.ItemState.Completed) {
					allCompleted = false;
					break;
				}
			}

			if (!allCompleted) {
				ShowMessage(GetBeAbleSetTagsText(), GetInformationText());
				return;
			}

			TagsFormStateData sTags;
			// sTags receives the tag state gathered from the selection and is handed to the form
			// as its starting values.
			IList<ConversionInfo> convInfos = CollectConversionInfos(downloadList.SelectedItems, out sTags);
			TagsFormStateData newTags;
			if (GetTagsForm().ShowModal(this, convInfos, out newTags, sTags, true)) {
				AssignConversionInfos(convInfos, newTags);
				// Conversion runs on a separate thread and receives a copy of the SelectedItems
				// collection.
				Thread convThread = new Thread(new ParameterizedThreadStart(ConvertCompletedItems));
				// The worker gets its own list, so later changes to the live selection do not
				// alter what it enumerates.
				convThread.Start(new List<DliItem>(downloadList.SelectedItems));
			}
		}

		void OnOpenFolderClicked(object sender, EventArgs e) {
			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("OnPlayFileClick");

			// With nothing selected, the global output folder setting is opened instead.
			if (downloadList.SelectedItems.Count == 0) {
				FileUtils.OpenDirectory(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
				return;
			}

			DliItem item = downloadList.SelectedItems[0];
			DliItemInfo itemInfo;
			if (!DownloadUtilities.TryGetItemInfo(item, out itemInfo))
				return;

			// The converted file is preferred, and the downloaded file is used when no converted
			// file exists.
			string fileName = itemInfo.OutputFileNameAfterConversion;
			if (!File.Exists(fileName))
				fileName = itemInfo.OutputFileNameAfterDownloading;

			// A missing file or an exception from opening its folder both lead to the fallback
			// below.
			bool bOpened = File.Exists(fileName);
			if (bOpened) {
				try {
					FileUtils.OpenContainingFolder(fileName);
				} catch (Exception ex) {
					DvsMain.Log.Error("Cannot play file " + fileName + " reason:" + ex.Message);
					bOpened = false;
				}
			}

			if (!bOpened) {
				// Falls back to the item's own folder if it still exists, otherwise to the global
				// output folder.
				string folder = Directory.Exists(itemInfo.OutputFolder) ? itemInfo.OutputFolder : GetProvider().getString(Defs.PN.OutputFolder.ToString());
				FileUtils.OpenDirectory(folder);
			}
		}

		void OnChooseFolderClicked(object sender, EventArgs e) {
			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("OnChangeOutputFolderClick");

			FolderBrowserDialog dialog = new FolderBrowserDialog();
			// The dialog starts in the first selected item's folder only if that folder exists.
			if (downloadList.SelectedItems.Count > 0) {
				DliItemInfo itemInfo = downloadList.SelectedItems[0].UserData as DliItemInfo;
				if (itemInfo != null && Directory.Exists(itemInfo.OutputFolder))
					dialog.SelectedPath = itemInfo.OutputFolder;
			}
			// The chosen path is applied to every selected item, not only the first.
			if (dialog.ShowDialog() == DialogResult.OK)
				SetOutputFolderForItems(downloadList.SelectedItems, dialog.SelectedPath);
		}

		void OnShowStatisticsClick(object sender, EventArgs e) {
			// The using block disposes the form once ShowForm returns.
			using (StatisticsForm stForm = new StatisticsForm(this)) {
				stForm.ShowForm(GetDownloadStatistics());
			}
		}

		void OnDrawPresetItem(object sender, DrawItemEventArgs e) {
			e.DrawBackground();
			e.DrawFocusRectangle();
			// An index of -1 means no entry to draw, so only the background and focus rectangle
			// are painted.
			if (e.Index < 0)
				return;
			// Each row draws its own combo entry: the preset's category and name, or the entry's text
			// for the row that holds no preset (download only).
			Preset preset = (presetComboBox.Items[e.Index] as ComboBoxItem<Preset>)?.Value;
			// A preset draws as two lines, its category and then its name.
			string text = preset == null ? presetComboBox.Items[e.Index].ToString() : String.Format("{0}\n{1}", preset.Category, preset.Name);
			e.Graphics.DrawString(text, this.Font, new SolidBrush(e.ForeColor), e.Bounds);
		}

		void OnMeasurePresetItem(object sender, MeasureItemEventArgs e) {
			// Every row gets the same fixed height of 21 pixels.
			e.ItemHeight = 21;
		}

		void OnAboutLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			OpenCompanyWebsite();
		}

		void OnSiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			string src = "bug.htm";
			if (LocaleUtils.CulturesSupportedOnSite.Contains(locMgr.CurrentCulture))
				src += LocaleUtils.FormatDvsStringWithCultureID("&uilang={0}", Thread.CurrentThread.CurrentUICulture.Name, false, 0, false);
			string url = DvsUrls.CompanyWwwRoot + src + DvsUrls.FromDvsAppPart;
			// A nonzero return from OpenUrlInBrowser is treated as failure and logged.
			if (NetUtils.OpenUrlInBrowser(url) != 0) {
				DvsMain.Log.Error("Cannot open url=" + url);
			}
		}

		// --------------------------------------------------------------------------

		void UpdateProgress(bool forceUpdate = false) {
			float maximum = GetTotalProgress();
			int finished = 0, totalNumber = 0;

			// Progress is cleared when the stop button is hidden or the total is negative; written
			// as !(maximum >= 0), it also catches NaN.
			if (!stopButton.Visible || !(maximum >= 0)) {
				changeProgressState(UIProgressState.NoProgress);
				return;
			}

			foreach (DliItem item in downloadList.Items) {
				// Example: an active multi-item with 3 checked sub-items, one Completed and one
				// Failed, adds 3 to totalNumber and 2 to finished.
				if ((item.IsActive) || pendingItems.Contains(item)) {
					if (item.IsMultiItem) {
						DliItemInfo info = item.UserData as DliItemInfo;
						if (info != null) {
							totalNumber += info.CheckedSubItems.Count;
							foreach (DliItem subItem in info.CheckedSubItems) {
								if (subItem.State == DliItem.ItemState.Completed || subItem.State == DliItem.ItemState.Failed)
									finished++;
							}
						}
					} else {
						totalNumber++;
						if (item.State == DliItem.ItemState.Completed || item.State == DliItem.ItemState.Failed) {
							finished++;
						}
					}
				}
			}

			// Caps the value so the display never shows more than 100.
			if (maximum > 100)
				maximum = 100;

			displayProgress(maximum, finished, totalNumber);
		}

		void SetOutputFolderForItems(IEnumerable<DliItem> items, string path) {
			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("OnSetNewFolder for path: " + path);
			// A null items argument means every item in the list is updated.
			System.Collections.IEnumerable itemsToUpdate = items;
			if (items == null)
				itemsToUpdate = downloadList.Items;
			foreach (DliItem dlItem in itemsToUpdate)
				PrepareOutputFolder(dlItem, path);

			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("OnSetNewFolder exit");
		}

		void LayoutControls() {
			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("UIDelegate.PerformMenuStepActions");

			if (appExtender is DummyExtender)
				InitializeActionCombo();
			else
				appExtender.DoAction(Defs.ACT.OnPresetChanged, this, presetCollection, null, null);

			// The stop button takes the start button's place.
			stopButton.Location = startButton.Location;
			string resFile = "AlnoZa.Resources.CommonData";
			System.Resources.ResourceManager rm =
				new System.Resources.ResourceManager(resFile, typeof(AlnoZa.Resources.CommonData).Assembly);
			// Example spacing: the folder link sits 17 pixels from the right edge, browse 17
			// pixels left of it, and add and facebook follow at 6-pixel gaps.
			folderLink.Location = new Point(ClientRectangle.Width - folderLink.Width - 17, folderLink.Location.Y);
			browseButton.Location = new Point(folderLink.Location.X - browseButton.Width - 17, browseButton.Location.Y);
			addButton.Location = new Point(browseButton.Location.X - addButton.Width - 6, addButton.Location.Y);
			facebookButton.Location = new Point(addButton.Location.X - facebookButton.Width - 6, facebookButton.Location.Y);
			aboutLink.Top = downloadLinkLabel.Top;
		}

		void PauseDownload() {
			changeProgressState(UIProgressState.Paused);
		}
	}
}
