/*
 * Handles the playlist window's selection, row-action, search and sort events for the sub-items of
 * currentItem, whose details are kept in currentItemInfo. Every check change first passes through
 * CanItemBeCheckedDepend. That method may prompt the user and set the check itself. After a bulk
 * change the handlers recompute the main item's selection state, then refresh the videos info and
 * the select-all control, in that order. Unchecking can also make UpdateMainItemState fire
 * ItemRefreshAction and disable the controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.AppFx;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		//===========================================================================================
		private void OnSelectAllCheckBoxClicked(object sender, EventArgs e)
		{
			// Each allowed item is toggled on its own, not set to one shared value, so a mixed
			// selection becomes inverted; items the gate rejects keep whatever state the gate left
			// them in.
			foreach (DliItem it in currentItemInfo.SubItems)
			{
				if (!CanItemBeCheckedDepend(it))
					continue;
				it.Checked = !it.Checked;
			}

			// The main item's aggregate state is rebuilt from the new checks before the info and
			// select-all refreshes read them.
			ApplyMainItemSelectionState(GetMainItemSelectionState());
			UpdateVideosInfo();
			UpdateSelectAllState();
		}


		//===========================================================================================
		private void OnSelectButtonClicked(object sender, EventArgs e)
		{
			// This walks downloadView.Items, not currentItemInfo.SubItems, so it checks exactly
			// what the view currently holds.
			foreach (DliItem it in downloadView.Items)
			{
				if (!CanItemBeCheckedDepend(it))
					continue;
				it.Checked = true;
			}

			ApplyMainItemSelectionState(GetMainItemSelectionState());
			UpdateVideosInfo();
			UpdateSelectAllState();
		}


		//===========================================================================================
		private void UpdateControlsSelectionState(bool bAll, bool bSelectedOnly = false)
		{
			// The ItemChecked handler is detached during the bulk update so OnItemChecked does not
			// run once per item. It is reattached below under the same active-view test, which
			// keeps the subscription balanced.
			if (IsListViewActive(playlistView))
				playlistView.ItemChecked -= new ItemCheckedEventHandler(OnItemChecked);

			// With bSelectedOnly set, only the items returned by GetSelectedVideoItems are
			// touched; the filtered select and unselect buttons use this.
			IList<DliItem> items = bSelectedOnly ? GetSelectedVideoItems() : currentItemInfo.SubItems;

			foreach (DliItem it in items)
			{
				if (CanItemBeCheckedDepend(it))
					it.Checked = bAll;
			}

			ApplyMainItemSelectionState(GetMainItemSelectionState());

			if (IsListViewActive(playlistView))
				playlistView.ItemChecked += new ItemCheckedEventHandler(OnItemChecked);

			UpdateVideosInfo();
			UpdateSelectAllState();
		}


		//===========================================================================================
		private void OnActionClick(object sender, Dl2View.RowActionEventArgs e)
		{
			DliItemInfo info;

			// A button's name need not match the delegate it calls: the pause button invokes
			// ItemStartAction and the start button invokes ItemCancelAction, each with the row's
			// info Id scoped to currentItem.
			switch (e.ActionType)
			{
			case ListItemActionType.PauseButtonClicked:
				if (!DownloadUtilities.TryGetItemInfo(e.Item, out info))
					break;
				if (ItemStartAction == null)
					break;
				ItemStartAction.Invoke(currentItem, info.Id);
				break;
			case ListItemActionType.LearnMoreButtonClicked:
				if (ItemPlayAction == null)
					break;
				// The row itself is passed with an id of zero rather than an info Id.
				ItemPlayAction.Invoke(e.Item, (UInt64)0);
				break;
			case ListItemActionType.CheckClicked:
				// e.Param carries the new check state as a boxed Boolean; the cast throws if it
				// holds anything else.
				OnMainChechChangedInternal(e.Item, (Boolean)e.Param);
				UpdateSelectAllState();
				break;
			case ListItemActionType.FormatButtonClicked:
				ShowItemContextMenu(e.Item);
				break;
			case ListItemActionType.StartButtonClicked:
				if (DownloadUtilities.TryGetItemInfo(e.Item, out info))
				{
					ItemCancelAction.Invoke(currentItem, info.Id);
				}
				break;
			case ListItemActionType.PlayButtonClicked:
				if (DownloadUtilities.TryGetItemInfo(e.Item, out info))
				{
					// The converted output file is preferred, and the downloaded file is used when
					// conversion recorded no name.
					String file = info.OutputFileNameAfterConversion;
					if (String.IsNullOrEmpty(file))
						file = info.OutputFileNameAfterDownloading;
					DownloadUtilities.OpenFileOrUrl(file);
				}
				break;
			case ListItemActionType.OutputFolderButtonClicked:
				OpenItemLocation(e.Item);
				break;
			}
		}


		//===========================================================================================
		private Boolean CanItemBeCheckedDepend(DliItem item)
		{
			// Returns true only for items that have info and are in none of the six listed states,
			// for example Ready. Completed, Failed and Cancelled items are locked. For in-progress
			// items the user is prompted, Checked is set here, and false is returned so the caller
			// does not overwrite it.
			DliItemInfo info;
			if (!DownloadUtilities.TryGetItemInfo(item, out info))
				return false;

			if (item.State == DliItem.ItemState.Downloading
				|| item.State == DliItem.ItemState.Converting
				|| item.State == DliItem.ItemState.Paused)
			{
				Boolean bPaused = item.State == DliItem.ItemState.Paused;
				// A running (non-paused) item gets ItemStartAction before the prompt; if the user
				// answers No, ItemCancelAction follows and the item stays checked.
				if (!bPaused && ItemStartAction != null)
				{
					ItemStartAction.Invoke(currentItem, info.Id);
				}

				String msg = String.Format("Can't check ready item due to '{0}'. {1}", GetMessageCaption(), GetMessageDetails());
				if (DownloadUtilities.ConfirmYesNo(this, msg))
				{
					item.Checked = false;
					return false;
				}

				if (!bPaused && ItemCancelAction != null)
				{
					ItemCancelAction.Invoke(currentItem, info.Id);
				}
				// Returns false even here, because the check state has already been set by this
				// method.
				item.Checked = true;
				return false;
			}
			else if (item.State == DliItem.ItemState.Completed
				|| item.State == DliItem.ItemState.Failed
				|| item.State == DliItem.ItemState.Cancelled)
			{
				return false;
			}
			return true;
		}


		//===========================================================================================
		private void OnMainChechChangedInternal(DliItem item, Boolean bChecked)
		{
			if (CanItemBeCheckedDepend(item))
			{
				item.Checked = bChecked;

				// When a Ready item is newly checked while the parent is active, it becomes Paused
				// if the parent is Paused and otherwise stays Ready.
				if (item.State == DliItem.ItemState.Ready && item.Checked && DownloadUtilities.IsActiveState(currentItem))
				{
					item.State = (currentItem.State == DliItem.ItemState.Paused) ?
						DliItem.ItemState.Paused : DliItem.ItemState.Ready;
				}
			}

			// This runs even when the gate rejected the item, so the duration and refresh logic
			// see whatever state the gate left behind.
			UpdateMainItemState(bChecked);
		}

		//===========================================================================================
		private void UpdateMainItemState(Boolean bChecked)
		{
			// The selected duration is truncated to Int32 by the cast.
			currentItem.Duration = (Int32) currentItemInfo.SelectedVideosDuration;

			Boolean bSomethingActive = false;
			Boolean bSomethingCompleted = false;
			foreach (DliItem it in currentItemInfo.SubItems)
			{
				if (DownloadUtilities.IsActiveState(it))
					bSomethingActive = true;
				else if (it.State == DliItem.ItemState.Completed)
					bSomethingCompleted = true;

				// The loop can stop once both flags are set, because further items cannot change
				// the decision.
				if (bSomethingActive && bSomethingCompleted)
					break;
			}

			// Example: the sub-items are one Completed and one Ready, and the user unchecks the
			// Ready one. No item is active and one is completed, so the main item is refreshed
			// with id 0 and the controls are disabled.
			if (!bSomethingActive && !bChecked && bSomethingCompleted)
			{
				if (ItemRefreshAction != null)
					ItemRefreshAction.Invoke(currentItem, (UInt64) 0);
				SetControlsEnabled(false);
			}

			UpdateVideosInfo();
		}


		//===========================================================================================
		private void OnSelectAllClicked(object sender, EventArgs e)
		{
			UpdateControlsSelectionState(true, false);
		}


		//===========================================================================================
		private void OnUnSelectAllClicked(object sender, EventArgs e)
		{
			UpdateControlsSelectionState(false, false);
		}


		//===========================================================================================
		private void OnSelectAllMenuClicked(object sender, EventArgs e)
		{
			UpdateControlsSelectionState(true, false);
		}


		//===========================================================================================
		private void OnUnSelectAllMenuClicked(object sender, EventArgs e)
		{
			UpdateControlsSelectionState(false, false);
		}


		//===========================================================================================
		private void OnSearchTextChanged(object sender, EventArgs e)
		{
			// Locking on searchBox serialises UpdateSearchResults against any other code that
			// locks the same object.
			lock (searchBox)
			{
				UpdateSearchResults();
			}
		}
		
		
		//===========================================================================================
		private void OnSearcResultBoxBackSpace(object sender, KeyPressEventArgs e)
		{
			// The typed character is compared with the numeric value of Keys.Back, so only
			// Backspace clears the results.
			if (e.KeyChar == (Int32) Keys.Back)
				DoCleanSearchResults(searchBox);
		}
		
		
		//===========================================================================================
		private void OnSortSourceIdClicked(object sender, EventArgs e)
		{
			// Each sort menu handler passes one SortType to ApplySort.
			ApplySort(MediaFormatHelper.SortType.ById);
		}


		//===========================================================================================
		private void OnSortSourceTitleClicked(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.ByTitle);
		}


		//===========================================================================================
		private void OnSortSourceDurationClicked(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.ByDuration);
		}


		//===========================================================================================
		private void OnSortSourceSizeClicked(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.BySize);
		}


		//===========================================================================================
		private void OnSortSourceUploadDateClicked(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.ByUploadDate);
		}


		//===========================================================================================
		private void OnSelectFilteredButtonClicked(Object sender, EventArgs e)
		{
			// Applies the check only to the currently selected (filtered) items.
			UpdateControlsSelectionState(true, true);
		}


		//===========================================================================================
		private void OnUnSelectFilteredButtonClicked(Object sender, EventArgs e)
		{
			UpdateControlsSelectionState(false, true);
		}
		
		
		//===========================================================================================
		private Boolean HasFailedItems()
		{
			// Returns at the first Failed sub-item; an empty list gives false.
			foreach (DliItem it in currentItemInfo.SubItems)
			{
				if (it.State == DliItem.ItemState.Failed)
					return true;
			}

			return false;
		}

	}
}
