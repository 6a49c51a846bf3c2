/*
 * Implements the playlist dialog for a multi-item download: the ShowDialog overload that takes an
 * item stores that item, its DliItemInfo, the output folder and the presets in fields, then shows
 * the modal form. Rows in playlistView carry their DliItem in Tag. The form subscribes to each
 * item's field updates, so a changed field rewrites the matching row's column. Check changes flow
 * from the list into the items and the select-all box. Most members read currentItemInfo, so they
 * expect that ShowDialog overload to have run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using DownloadHelpers;

namespace FreeAllDownload
{
  public partial class PlaylistForm : LocalizableForm, IPlaylist
  {
    public bool Blind
    {
      set
      {
        downloadView.Blind = value;
      }
    }

    #region Interface implementation

    /// <summary>
    /// Returns Ignore without showing anything; only the overload taking a DliItem opens the form.
    /// </summary>
    public DialogResult ShowDialog()
    {
      return DialogResult.Ignore;
    }

    /// <summary>
    /// The owner is ignored, so this also returns Ignore.
    /// </summary>
    public DialogResult ShowDialog(IWin32Window owner)
    {
      return ShowDialog();
    }

    /// <summary>
    /// The fields are assigned before the check below, so a Cancel return still replaces the
    /// previous item, folder and presets.
    /// </summary>
    public DialogResult ShowDialog(DliItem item, string strOutputFolder, IList<Preset> presets, Preset convPreset = null)
    {
      currentItem = item;
      conversionPreset = convPreset;
      outputFolder = strOutputFolder;
      this.presets = presets;

      currentItemInfo = currentItem.UserData as DliItemInfo;
      if(currentItemInfo == null || !currentItem.IsMultiItem)
        return DialogResult.Cancel;

      isPartialDownload = !currentItemInfo.FullDownloadMode;

      // This blocks until the form closes, and AssignFileNameIndexes then runs whatever the result
      // was.
      DialogResult result = base.ShowDialog();

      AssignFileNameIndexes();

      return result;
    }

    public void DisableVideoItem(DliItem itemToDisable)
    {
      // Only items among the current sub-items are disabled; others are left as they are.
      if (currentItemInfo.SubItems.Contains(itemToDisable))
        itemToDisable.Enabled = false;
    }

    public void ChangeItemStateToFailed(DliItem failedItem)
    {
      // Membership is tested against downloadView's items, not the sub-item list.
      if(downloadView.Items.Contains(failedItem))
      {
        failedItem.Checked = false;
        failedItem.Enabled = false;
      }
    }

    public IList<DliItem> GetSelectedVideoItems()
    {
      if (!IsLargePlaylist())
        return downloadView.SelectedItems;

      // For a large playlist the selection comes from playlistView rows, mapped back through Tag;
      // a Tag that is not a DliItem adds null.
      IList<DliItem> arrResult = new List<DliItem>();

      foreach(ListViewItem item in playlistView.SelectedItems)
      {
        arrResult.Add(item.Tag as DliItem);
      }

      return arrResult;
    }
    #endregion

    public static string FormatVideoFormatName(Preset preset)
    {
      string result = preset.Name;
      // The lower-cased extension is compared with a string-table entry; on a match a suffix is
      // added to the name before it is formatted with the description.
      if (String.Equals(preset.Extension.ToLower(), StringTable.Get(44276)))
      {
        result += StringTable.Get(44286);
      }

      return String.Format(StringTable.Get(44292), result, preset.Description);
    }

    public void UpdateVideosInfo()
    {
      SuspendLayout();

      // The estimate is recomputed only while the item is neither completed nor cancelled.
      if (currentItem.State != DliItem.ItemState.Completed
        && currentItem.State != DliItem.ItemState.Cancelled)
        DownloadUtilities.UpdateEstimatedSize(currentItem, isPartialDownload);

      int nTotal = currentItemInfo.SubItems.Count;
      // A null checked list counts as zero checked items.
      int nChecked = currentItemInfo.CheckedSubItems != null ? currentItemInfo.CheckedSubItems.Count : 0;

      hintLabel.Text = String.Format(StringTable.Get(44312), new object[]
      {
        nChecked, SelectedOfCaption(), nTotal, TotalSizeCaption(), currentItem.EstimatedSize, FreeSpaceCaption(), GetFreeSpaceText()
      });

      ResumeLayout();
    }

    public void UpdateSearchResults()
    {
      if (searchRunning)
        searchStopRequested = true;

      // Holding the item info's lock keeps the scan and the list rebuild together as one step. If
      // a search is already running, searchStopRequested is set first so that loop breaks early and the new
      // search takes over.
      lock (currentItemInfo)
      {
        List<DliItem> found = new List<DliItem>();
        searchRunning = true;
        searchStopRequested = false;

        foreach (DliItem item in currentItemInfo.SubItems)
        {
          // This is a case-insensitive substring test, so an empty search box matches every title.
          if (item.Title.ToLower().IndexOf(searchBox.Text.ToLower()) >= 0)
          {
            found.Add(item);
            UpdateItemState(item);
          }

          if (searchStopRequested)
            break;
        }

        // After an early break this shows only the matches found before the stop.
        PopulateItems(found);

        searchRunning = false;
        searchStopRequested = false;
      }
    }

    #region Methods

    private ListViewItem CreateListViewItem(DliItem e)
    {
      ListViewItem listItem = new ListViewItem();
      listItem.Tag = e;
      listItem.Text = String.IsNullOrEmpty(e.Title) ? e.Url : e.Title;
      listItem.SubItems.Add(e.Duration > 0 ? TimeSpan.FromSeconds(e.Duration).ToString() : "");
      listItem.SubItems.Add(e.EstimatedSize);
      listItem.SubItems.Add(e.State.ToString());
      listItem.Checked = e.Checked;
      // Removing before adding keeps one handler per item when a row is rebuilt, so each update is
      // applied once.
      e.FieldUpdatedEventHandler -= OnItemFieldUpdated;
      e.FieldUpdatedEventHandler += OnItemFieldUpdated;

      playlistView.Items.Add(listItem);

      return listItem;
    }

    // function only for DliItem, so we do not need to check type of e 
    private void OnItemFieldUpdated(object sender, FieldUpdatedEventArgs e)
    {
      UpdateListViewItem(sender as DliItem, e.FieldType);
    }

    public void UpdateListViewItem(DliItem it, DliItem.FieldType type)
    {
      // Updates while the form is hidden are dropped.
      if (!Visible)
        return;

      DliItemInfo info = it.UserData as DliItemInfo;
      if (info == null)
        return;

      // Rows are matched by the info Id rather than by reference, and the loop ends at the first
      // match.
      ulong nId = info.Id;
      foreach (ListViewItem itList in playlistView.Items)
      {
        DliItemInfo mdata = (itList.Tag as DliItem).UserData as DliItemInfo;
        if (mdata == null)
          continue;

        if (mdata.Id != nId)
          continue;

        switch (type)
        {
          case DliItem.FieldType.Title:
            // Column indexes 0 to 3 follow the order CreateListViewItem builds: title, duration,
            // size, state.
            itList.SubItems[0].Text = String.IsNullOrEmpty(it.Title) ? it.Url : it.Title;
            break;
          case DliItem.FieldType.Duration:
            // For example, a Duration of 125 seconds shows as 00:02:05.
            itList.SubItems[1].Text = it.Duration > 0 ? TimeSpan.FromSeconds(it.Duration).ToString() : "";
            break;
          case DliItem.FieldType.EstimatedSize:
            itList.SubItems[2].Text = it.EstimatedSize;
            break;
          case DliItem.FieldType.State:
            String strRes = it.State.ToString();
            // Downloading progress is cast to int before formatting; Processing and Converting
            // pass the raw value.
            if (it.State == DliItem.ItemState.Downloading)
              strRes += String.Format(StringTable.Get(44238), (int)it.Progress);
            if (it.State == DliItem.ItemState.Processing || it.State == DliItem.ItemState.Converting)
              strRes += String.Format(StringTable.Get(44254), it.Progress);
            itList.SubItems[3].Text = strRes;
            break;
          case DliItem.FieldType.Checked:
            // The handler is detached so that setting Checked here does not call
            // OnMainChechChangedInternal and loop back into the item.
            playlistView.ItemChecked -= OnItemChecked;
            itList.Checked = it.Checked;
            playlistView.ItemChecked += OnItemChecked;
            break;
          case DliItem.FieldType.CheckedVideoCount:
          case DliItem.FieldType.Enabled:
          default:
            break;
        }

        break;
      }
    }

    private void OnItemChecked(object sender, ItemCheckedEventArgs e)
    {
      DliItem mItem;

      mItem = e.Item.Tag as DliItem;
      OnMainChechChangedInternal(mItem, e.Item.Checked);
      UpdateSelectAllState();
    }

    private void OnItemCheck(object sender, ItemCheckEventArgs e)
    {
      DliItem mItem;

      mItem = playlistView.Items[e.Index].Tag as DliItem;
      if (mItem == null)
        return;

      // ItemCheck fires before the change, so setting NewValue back to CurrentValue blocks
      // toggling of disabled, completed, failed or cancelled rows.
      if (!mItem.Enabled
        || mItem.State == DliItem.ItemState.Completed
        || mItem.State == DliItem.ItemState.Failed
        || mItem.State == DliItem.ItemState.Cancelled)
        e.NewValue = e.CurrentValue;
    }

    private void UpdateSelectAllState()
    {
      bool bHasUnchecked = false;
      bool bHasChecked = false;
      // Unchecked failed items do not count as unchecked, so a list checked except for failures
      // shows Checked; with no sub-items the box is Unchecked.
      foreach (DliItem mItem in currentItemInfo.SubItems)
      {
        if (mItem.Checked)
          bHasChecked = true;
        else if (mItem.State != DliItem.ItemState.Failed)
          bHasUnchecked = true;

        // Once both kinds are seen the result is Indeterminate, so the rest need not be scanned.
        if (bHasChecked && bHasUnchecked)
          break;
      }

      selectAllCheckBox.CheckState = bHasChecked && bHasUnchecked
                                  ? CheckState.Indeterminate
                                  : bHasChecked
                                      ? CheckState.Checked
                                      : CheckState.Unchecked;
    }

    private void OnColumnClick(object sender, ColumnClickEventArgs e)
    {
      int nColumn;

      nColumn = e.Column;

      // Only the title, duration and size columns sort; clicks on other columns do nothing.
      switch (nColumn)
      {
        case 0:
          ApplySort(MediaFormatHelper.SortType.ByTitle);
          break;
        case 1:
          ApplySort(MediaFormatHelper.SortType.ByDuration);
          break;
        case 2:
          ApplySort(MediaFormatHelper.SortType.BySize);
          break;
        default:
          return;
      }
    }
    #endregion

    #region Event handlers

    private void OnActivated(object sender, EventArgs e)
    {
      downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
    }

    private void OnSelectAllCheckedChanged(object sender, EventArgs e)
    {
      // The check box's new state is passed on, with false as the second argument.
      UpdateControlsSelectionState((sender as CheckBox).Checked, false);
    }
    #endregion
  }
}
