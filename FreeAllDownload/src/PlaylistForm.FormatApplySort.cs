/*
 * Handles a playlist's format, quality and sort menus. Format picks write the chosen stream to a
 * video's info and its list row, but only when the row is found and is not downloading, converting
 * or paused. Sort picks go through one shared comparer, whose stored type and order let a repeated
 * click flip the direction. Row order is then rebuilt under the stateToken lock. The remaining
 * helpers check presets against the available streams, number checked rows for file names, and
 * refresh the menus each time they open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.AppFx;
using Defs = AlnoZa.AppFxApi.Defs;
using AlnoZa.Presets;
using AlnoZa.Controls;
using ItemComparers;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Handlers attached here are stored in openFolderHandler, and the show-all-formats click
        /// invokes them.
        /// </summary>
        public event TaskActionClickDelegate showAllFormatsClick
        {
            add { openFolderHandler += value; }
            remove { openFolderHandler -= value; }
        }

        private void OnQualityItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicking the quality that is already checked does nothing. Otherwise the clicked
            // item's position in presetMenu is saved as the desired quality, and closeHandler
            // runs.
            if ((e.ClickedItem as ToolStripMenuItem).Checked)
                return;
            if (closeHandler == null)
                return;
            propsProvider.set(Defs.PN.DesiredVideoQuality.ToString(), presetMenu.DropDownItems.IndexOf(e.ClickedItem));
            closeHandler();
        }

        private ToolStripMenuItem CreateShowAllFormatsItem()
        {
            // The same item is kept in cancelMenuItem2, and its title comes from
            // GetShowAllFormatsTitle.
            cancelMenuItem2 = new ToolStripMenuItem(GetShowAllFormatsTitle());
            cancelMenuItem2.Click += new EventHandler(OnShowAllFormatsClicked);
            return cancelMenuItem2;
        }

        private void OnShowAllFormatsClicked(object sender, EventArgs e)
        {
            // The id is that of the video whose format menu is open (contextMenu.Tag).
            if (openFolderHandler != null)
                openFolderHandler(currentItem, (contextMenu.Tag as DliItemInfo).Id);
        }

        private void OnFormatItemClicked(object sender, EventArgs e)
        {
            // The context menu's Tag holds the video whose formats are listed, and each format
            // entry's Tag holds its StreamDef. A click missing either one is ignored.
            DliItemInfo info = contextMenu.Tag as DliItemInfo;
            if (info == null || !(sender is ToolStripMenuItem))
                return;
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            if (menuItem.Tag == null)
                return;
            ulong fileId = (menuItem.Tag as VssHelpers.StreamDef).Id;
            ApplySelectedFormat(info, fileId);
        }

        private bool CanUpdateItem(DliItemInfo info, ulong fileId, out DliItem item)
        {
            // The item is refused if no row matches the id, or if the row is downloading,
            // converting or paused. Any other state allows the update.
            if (!TryFindItemById(info.Id, out item))
                return false;
            if (item.State == DliItem.ItemState.Downloading)
                return false;
            if (item.State == DliItem.ItemState.Converting)
                return false;
            return item.State != DliItem.ItemState.Paused;
        }

        private void ApplySelectedFormat(DliItemInfo info, ulong fileId)
        {
            DliItem item;
            if (CanUpdateItem(info, fileId, out item))
            {
                // A fileId of 0 keeps the current selection, but the row's format text and size
                // are still rebuilt from it.
                if (fileId > 0)
                    info.SelectedItemFileId = fileId;
                item.SelectedFormat = VssHelpers.StreamDefToLongString(info.GetSelectedFormat(), 0);
                item.EstimatedSize = VssHelpers.GetStreamSizeStr(info.GetSelectedFormat(), 0);
            }
            // This duration refresh and UpdateVideosInfo run even when the update was refused.
            currentItem.Duration = (int)currentItemInfo.SelectedVideosDuration;
            UpdateVideosInfo();
        }

        private bool TryFindItemById(ulong id, out DliItem item)
        {
            item = null;
            // Rows are matched by the Id in their DliItemInfo UserData. The first match wins.
            foreach (DliItem subItem in currentItemInfo.SubItems)
            {
                if ((subItem.UserData as DliItemInfo).Id == id)
                {
                    item = subItem;
                    return true;
                }
            }
            return false;
        }

        private bool HasSelectedPresets()
        {
            // presets[0] is added before the loop, and later presets are added only if a stream
            // matches them and they are not already in the list.
            presetList.Add(presets[0]);
            foreach (Preset preset in presets)
            {
                if (!HasMatchingStream(preset))
                    continue;
                if (presetList.IndexOf(preset) >= 0)
                    continue;
                presetList.Add(preset);
            }
            return presetList.Count != 0;
        }

        private bool HasMatchingStream(Preset preset)
        {
            foreach (DliItem item in currentItemInfo.SubItems)
            {
                var x = item.UserData as DliItemInfo;
                if (x == null || x.StreamDefs == null)
                    continue;
                foreach (VssHelpers.StreamDef def in x.StreamDefs)
                {
                    // A stream matches when both the display standard derived from the preset's
                    // height and the format derived from its extension agree. One match in any
                    // sub-item is enough.
                    if (VssHelpers.GetDRStandard((uint)preset.VideoHeight) != def.DRStandard)
                        continue;
                    if (MediaFormatHelper.GetFormatByExt(preset.Extension) != def.VideoFormat)
                        continue;
                    return true;
                }
            }
            return false;
        }

        private ItemComparer GetItemComparer()
        {
            // The comparer is created once and reused, so its SortType and SortOrder last between
            // clicks, which the toggle in ApplySort depends on.
            if (itemComparer == null)
            {
                itemComparer = new ItemComparer();
            }
            return itemComparer;
        }

        private void ApplySort(MediaFormatHelper.SortType sortType)
        {
            foreach (ToolStripMenuItem m in this.openMenuItem.DropDownItems)
            {
                // Menu positions are compared to the enum value, so the drop-down order must
                // follow SortType.
                m.Checked = this.openMenuItem.DropDownItems.IndexOf(m) == (int)sortType;
            }
            (this.currentItem.UserData as DliItemInfo).LastSortType = sortType;
            lock (this.stateToken)
            {
                // Picking a new type, or type 0, sorts ascending. Picking the same nonzero type
                // again flips the order. For example, type 2 ascending becomes descending on a
                // second click and ascending on a third.
                if (GetItemComparer().SortType != sortType || (int)sortType == 0)
                {
                    GetItemComparer().SortType = sortType;
                    GetItemComparer().SortOrder = SortOrder.Ascending;
                }
                else
                {
                    GetItemComparer().SortOrder = (GetItemComparer().SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending);
                }
                logWriter.Debug("Sorting by " + sortType.ToString() + ", is reversed: " + GetItemComparer().SortOrder.ToString());
                // A copy is sorted and shown first, and then the underlying SubItems and
                // CheckedSubItems lists are sorted in place with the same comparer.
                var clonedsubitems = CopySubItems();
                clonedsubitems.Sort(GetItemComparer());
                PopulateItems(clonedsubitems);
                this.currentItemInfo.SubItems.Sort(GetItemComparer());
                this.currentItemInfo.CheckedSubItems.Sort(GetItemComparer());
            }
        }

        private void AssignFileNameIndexes()
        {
            // Checked rows get consecutive numbers from 0 in the current list order, and unchecked
            // rows are skipped. For example, the pattern checked, unchecked, checked gives 0 and
            // 1. The numbers therefore depend on the last sort.
            int iIndex = 0;
            foreach (var itm in this.currentItemInfo.SubItems)
            {
                if (itm.Checked)
                {
                    (itm.UserData as DliItemInfo).IndexToAddToFileName = iIndex++;
                }
            }
        }

        private List<DliItem> CopySubItems()
        {
            var clonedsubitems = new List<DliItem>();
            foreach (var item in this.currentItemInfo.SubItems)
                clonedsubitems.Add(item);
            return clonedsubitems;
        }

        private void OnMenuOpening(object sender, EventArgs e)
        {
            // Check marks are restored from the item's LastSortType each time the menu opens, and
            // both download entries are enabled only when items are ready.
            foreach (ToolStripMenuItem menuItem in openMenuItem.DropDownItems)
            {
                menuItem.Checked = openMenuItem.DropDownItems.IndexOf(menuItem) == (int)(currentItem.UserData as DliItemInfo).LastSortType;
            }
            downloadMenuItem.Enabled = currentItemInfo.ItemsReadyToDownload;
            readyItemsMenuItem.Enabled = currentItemInfo.ItemsReadyToDownload;
        }
    }
}
