/*
 * Part of the main window that answers state questions about the download list, builds the preset
 * menu, imports URL lists from a file and clears the history. State checks scan the list items or
 * the current selection by their DliItem state. RebuildPresetMenu gives each preset accepted by
 * HasItemMatchingPreset a menu entry tagged with its Preset, so that OnPresetMenuClick2 can find
 * the preset's index and pass it to ApplyPresetToItems. ClearHistory takes queued items out of the
 * visible list and its tracking collections, records the clear time and then saves the emptied
 * queue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Presets;
using AlnoZa.Utils;
using DownloadHelpers;

namespace FreeAllDownload {
    public partial class Main : DvsMain {
        /// <summary>
        /// Returns true at the first item whose state is not Completed, Cancelled or Failed. An
        /// empty list gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private bool HasActiveItems() {
            foreach (DliItem item in downloadList.Items) {
                if (item.State == DliItem.ItemState.Completed ||
                    item.State == DliItem.ItemState.Cancelled ||
                    item.State == DliItem.ItemState.Failed)
                    continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any native wrapper in the selection forces false, even after an earlier item set the
        /// result. Otherwise the result is true when at least one selected item is absent from
        /// QueueItems. For example, a selection of [A not queued, B wrapper] gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private bool AreSelectedItemsQueued() {
            bool result = false;
            foreach (DliItem item in downloadList.SelectedItems) {
                if (IsNativeWrapper(item))
                    return false;
                if (!connectionInfo.QueueItems.Contains(item))
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// True when any selected item is Ready, Opening or PreReady. An empty selection gives
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private bool HasReadySelectedItem() {
            foreach (DliItem item in downloadList.SelectedItems) {
                if (item.State == DliItem.ItemState.Ready)
                    return true;
                if (item.State == DliItem.ItemState.Opening)
                    return true;
                if (item.State == DliItem.ItemState.PreReady)
                    return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void RebuildPresetMenu() {
            List<Preset> presets;
            // Clearing first keeps repeated rebuilds from stacking old entries.
            optionsMenuItem.DropDownItems.Clear();
            presets = new List<Preset>();
            foreach (Preset preset in presetCollection2.Presets) {
                if (!HasItemMatchingPreset(preset))
                    continue;
                // A preset listed twice in the collection still yields only one menu entry.
                if (presets.IndexOf(preset) >= 0)
                    continue;
                presets.Add(preset);
                ToolStripMenuItem item;
                CreatePresetMenuItem(preset.Name, out item);
                // The tag lets the click handler recover the preset without relying on the menu
                // text.
                item.Tag = preset;
                item.Click += new EventHandler(OnPresetMenuClick2);
                optionsMenuItem.DropDownItems.Add(item);
            }
            // With no matching presets the options menu is disabled.
            if (optionsMenuItem.DropDownItems.Count == 0)
                optionsMenuItem.Enabled = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private static string GetPresetDisplayName(object presetObject) {
            Preset preset = (Preset)presetObject;
            string name = preset.Name;
            // The extension is lowercased before the comparison, so the suffix is added regardless
            // of the extension's case.
            if (StringsEqual(preset.Extension.ToLower(), StringTable.StringTable.GetString(13332)))
                name = name + StringTable.StringTable.GetString(13342);
            return (string)FormatThreeArguments(StringTable.StringTable.GetString(13350), name, preset.Description);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void OnPresetMenuClick2(object sender, EventArgs args) {
            // If the tag is not a Preset, the click is ignored.
            Preset preset = (sender as ToolStripMenuItem).Tag as Preset;
            if (preset == null) return;
            // IndexOf gives -1 when the preset has left the collection, and ApplyPresetToItems
            // ignores that value.
            int presetIndex = presetCollection2.Presets.IndexOf(preset);
            ApplyPresetToItems(downloadList.SelectedItems, presetIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void ApplyPresetToItems(IList<DliItem> items, int presetIndex) {
            // A negative index leaves every item untouched. Items in an active state are also
            // skipped.
            if (presetIndex >= 0) {
                DliItemInfo info;
                foreach (DliItem item in items) {
                    if (!DownloadUtilities.IsActiveState(item)) {
                        DownloadUtilities.SetItemFileToUsePresetFor(presetCollection2.Presets, presetIndex, item,
                            GetProvider().getBool(nameof(PropertyNames.PreferMP4)));
                        // Multi-items also store the index as their playlist default format and
                        // get their estimated size recomputed.
                        if (item.IsMultiItem && DownloadUtilities.TryGetItemInfo(item, out info)) {
                            info.DefaultFormatForPlaylist = presetIndex;
                            DownloadUtilities.UpdateEstimatedSize(item, false);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void CreatePresetMenuItem(string text, out ToolStripMenuItem item) {
            item = new ToolStripMenuItem();
            // The number is the entry count plus one, taken before the entry is added, so the
            // first entry is numbered 1.
            item.Name = (string)FormatString(NumberedLabelFormat, optionsMenuItem.DropDownItems.Count + 1);
            item.Size = new Size(164, 22);
            item.Text = text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private bool HasMatchingStream(Preset preset, DliItemInfo info) {
            // Null info, a null stream list or an empty stream list all give false.
            if ((object)info == null)
                return false;
            if (info.StreamDefs == null)
                return false;
            if (info.StreamDefs.Count == 0)
                return false;
            // A match needs the same format, derived from the preset's extension, and the same DR
            // standard, derived from the preset's video height, on one stream.
            foreach (VssHelpers.StreamDef streamDef in info.StreamDefs)
                if (MediaFormatHelper.GetFormatByExt(preset.Extension) ==
                    streamDef.VideoFormat) {
                    if (VssHelpers.GetDRStandard((uint)preset.VideoHeight) == streamDef.DRStandard)
                        return true;
                }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void ProcessPath(string path, bool firstFlag = false,
            bool secondFlag = false) {
            Log.Debug(StringTable.StringTable.GetString(13374) + path);
            string urlList = (string)ReadFileText(path);
            // Null or empty file text skips loading, but both log lines are still written.
            if (!string.IsNullOrEmpty(urlList))
                LoadUrlList(urlList, firstFlag, secondFlag, true, false, false);
            Log.Debug(StringTable.StringTable.GetString(13410));
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void RefreshItemList(bool openSelected = true) {
            if (Log.IsInfoEnabled)
                Log.Info(StringTable.StringTable.GetString(13438));
            LoadQueueSavedState(connectionInfo);
            // Count-change refreshes are suspended while the selected item opens, and then a
            // single forced refresh follows.
            downloadList.RefreshUpdateOnItemCountChanged = false;
            if (openSelected)
                OpenSelectedItem();
            downloadList.RefreshUpdateOnItemCountChanged = true;
            downloadList.Refresh(true);
            if (Log.IsInfoEnabled)
                Log.Info(StringTable.StringTable.GetString(13472));
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void OnClearHistoryClick(object sender, EventArgs args) {
            ClearHistory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void ClearHistory() {
            // Every queued item has its native object released. Notice and removal from the list,
            // collectedItems and pendingItems happen only for items still shown.
            foreach (DliItem item in connectionInfo.QueueItems) {
                ReleaseNativeObject(item);
                if (downloadList.Items.IndexOf(item) >= 0) {
                    ShowNotice(item);
                    downloadList.Items.Remove(item, false);
                    collectedItems.Remove(item);
                    pendingItems.Remove(item);
                }
            }
            // The queue is emptied only after the loop, because the loop iterates over it.
            ClearDliItems(connectionInfo.QueueItems);
            foreach (DliItem item in connectionInfo.LoadedItems)
                ReleaseNativeObject(item);
            // The clear time is stored as ticks before ApplyHistoryInterval runs.
            GetProvider().@set(nameof(PropertyNames.LastClearHistoryTme), GetCurrentTime().Ticks);
            ApplyHistoryInterval();
            downloadList.Refresh();
            // Loaded items are cleared after their native objects are released and the list is
            // refreshed. The queue is then saved.
            ClearDliList(connectionInfo.LoadedItems);
            connectionInfo.SaveQueue(true);
            UpdateEmptyState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void OnContextMenuOpening(object sender,
            CancelEventArgs args) {
            // The row under the cursor is selected first, so the menu state reflects the row that
            // was right-clicked.
            downloadList.SelectItemAtPoint(WinApi.GetCursorPos());
            UpdateMenuState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void OnRefreshRequested(object sender, EventArgs args) {
            UpdateMenuItems();
        }
    }
}
