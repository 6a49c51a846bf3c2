/*
 * Holds the parts of the main download window that read and update list items. Every method here
 * walks either the whole download list, the current selection or the collected items, and reads
 * each item's DliItemInfo, including its SubItems when the item is a multi-item. From what it
 * finds, the code collects finished video files, settles a multi-item's state from its sub-items,
 * gates progress updates by state, queues unfinished items with the desired quality, and sets
 * which context-menu entries are enabled or visible. UpdateMenuState ties these together by
 * calling several of the query helpers each time it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Drawing.Drawing2D;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using static AlnoZa.Utils.VssHelpers;
using AlnoZa.AdsHelper;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;
using System.Collections;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using AlnoZa.Controls;
using System.Runtime.CompilerServices;
using System.Linq;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// NoInlining stops the JIT from folding this method into its callers, so it keeps its own
        /// stack frame; the same attribute is on every method here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private IList<string> GetCompletedFilePaths()
        {
            if (Log.IsDebugEnabled)
                Log.Debug(string.Format("{0}:{1}", "getFileNamesForSaveCutProdess", "Begin"));

            // Format string with a single {0} slot for the file path, used in the debug log when a
            // finished file has no video stream.
            String msgContainsVideoStreamError = "Unable to save cut because selected items doesn't contain video stream. Some items can missing video stream if it was downloaded with low video quality. File: {0}";

            IList<string> files = new List<string>();
            // Walks collectedItems from last to first, so the returned paths come out in reverse
            // list order.
            for (int i = collectedItems.Count - 1; i >= 0; --i)
            {
                DliItem item = collectedItems[i];
                DliItemInfo info;
                if (item.State == DliItem.ItemState.Completed && DownloadUtilities.TryGetItemInfo(item, out info))
                {
                    // A multi-item contributes its completed sub-items' files instead of its own
                    // output path.
                    if (item.IsMultiItem)
                    {
                        foreach (DliItem si in info.SubItems)
                        {
                            DliItemInfo sii;
                            // A sub-item counts only if its info resolves, it is Completed and its
                            // output file still exists on disk.
                            if (DownloadUtilities.TryGetItemInfo(si, out sii) && si.State == DliItem.ItemState.Completed && File.Exists(sii.OutputFileNameAfterDownloading))
                            {
                                // Audio-only files are left out of the result and only logged, so
                                // the list holds only files that contain a video stream.
                                if (VideoFunctions.containsVideoStream(sii.OutputFileNameAfterDownloading))
                                    files.Add(sii.OutputFileNameAfterDownloading);
                                else
                                    Log.Debug(String.Format(msgContainsVideoStreamError, sii.OutputFileNameAfterDownloading));
                            }
                        }
                    }
                    else if (File.Exists(info.OutputFileNameAfterDownloading))
                    {
                        if (VideoFunctions.containsVideoStream(info.OutputFileNameAfterDownloading))
                            files.Add(info.OutputFileNameAfterDownloading);
                        else
                            Log.Debug(String.Format(msgContainsVideoStreamError, info.OutputFileNameAfterDownloading));
                    }
                }
            }
            return files;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void UpdateItemState(DliItem item)
        {
            DliItemInfo info;
            bool failed, completed;

            if (Log.IsDebugEnabled)
                Log.Debug("UpdateItemState - Begin");

            // Items without resolvable info are left untouched.
            if (!DownloadUtilities.TryGetItemInfo(item, out info))
                return;

            // Only multi-items are changed here; for a single item the method only writes log
            // lines.
            if (item.IsMultiItem)
            {
                completed = failed = false;
                string status = "";
                foreach (DliItem si in info.SubItems)
                {
                    // Sub-items are sorted by state. A Completed sub-item sets the completed flag,
                    // and a Failed one sets the failed flag.
                    if (si.State == DliItem.ItemState.Completed)
                        completed = true;
                    else if (si.State == DliItem.ItemState.Ready || si.State == DliItem.ItemState.PreReady || si.State == DliItem.ItemState.Opening)
                    {
                        (si.UserData as DliItemInfo).StreamDefs = null;
                        // A sub-item still waiting to start (Ready, PreReady or Opening) loses its
                        // stream definitions, is marked downloaded and is set to Cancelled, so it
                        // will not start later.
                        MarkDownloaded(si);
                        si.State = DliItem.ItemState.Cancelled;
                    }
                    else if (si.State == DliItem.ItemState.Failed)
                    {
                        // The error fields of a failed sub-item are copied to the parent. With
                        // several failed sub-items, the last one in the list wins.
                        info.LastError = (si.UserData as DliItemInfo).LastError;
                        info.LastErrorMessage = (si.UserData as DliItemInfo).LastErrorMessage;
                        status = si.Status;
                        failed = true;
                    }
                }

                // The parent's status text is replaced with the failed sub-item's status only when
                // no sub-item completed.
                if (!completed && failed)
                    item.Status = status;

                // Any completed sub-item makes the parent Completed. Otherwise any failure makes
                // it Failed, and otherwise it is Cancelled. For example, sub-items [Failed,
                // Completed] give Completed, [Failed, Cancelled] give Failed, and an empty
                // SubItems list gives Cancelled.
                item.State = completed ? DliItem.ItemState.Completed : (failed ? DliItem.ItemState.Failed : DliItem.ItemState.Cancelled);
                if (completed)
                    MarkDownloaded(item);
            }

            if (Log.IsDebugEnabled)
                Log.Debug("UpdateItemState - End");
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void SetItemProgress(DliItem item, float progress, bool bCallback = false)
        {
            // Progress is accepted only while the item is Downloading, Converting or Processing,
            // or while a multi-item is Opening and the call is not a callback.
            if ((item.State == DliItem.ItemState.Downloading ||
                item.State == DliItem.ItemState.Converting ||
                item.State == DliItem.ItemState.Processing ||
                (!bCallback && item.State == DliItem.ItemState.Opening && item.IsMultiItem)) )
            {
                item.Progress = progress > 1 ? progress : 1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void RefreshItemStatus(DliItem item)
        {
            float progress;
            // Only multi-items get their progress recalculated here.
            if (!item.IsMultiItem)
                return;
            // The combined progress comes from the sub-items, with the ConversionNeeded setting
            // passed in. Negative results are stored as 0.
            progress = DownloadUtilities.CalculateProgress(item, GetProvider().getBool(PropertyNames.ConversionNeeded.ToString()));
            item.Progress = progress > 0 ? progress : 0;
            item.Status = string.Format("Progress (%)", progress);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void ResumePausedItems()
        {
            foreach (DliItem item in downloadList.Items)
            {
                // Returns without calling PauseDownload as soon as any native-wrapper item is not
                // Paused. PauseDownload runs only when every native-wrapper item is Paused, or
                // when there are none.
                if (IsNativeWrapper(item) && item.State != DliItem.ItemState.Paused)
                    return;
            }
            PauseDownload();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void QueueItemsForDownload()
        {
            List<DliItem> items = new List<DliItem>();
            foreach (DliItem item in downloadList.Items)
            {
                // Collects every item not yet in a final state (Completed, Cancelled or Failed).
                if (item.State != DliItem.ItemState.Completed &&
                    item.State != DliItem.ItemState.Cancelled &&
                    item.State != DliItem.ItemState.Failed)
                {
                    items.Add(item);
                }
            }
            // The DesiredVideoQuality setting is read as an int and applied to all the collected
            // items at once.
            int resolution = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            if (Log.IsDebugEnabled)
                Log.Debug(String.Format("DesiredVideoQuality == {0}", resolution));

            ApplyPresetToItems(items, resolution);
        }
         
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private bool HasItemMatchingPreset(Preset preset)
        {
            DliItem item;
            DliItemInfo info;
            bool result = false;

            // The loop stops at the first selected item that has a stream matching the preset.
            for (int i = 0; !result && i != downloadList.SelectedItems.Count; ++i)
            {
                item = downloadList.SelectedItems[i];
                // Selected items that are already in the connection's queue are skipped.
                if (connectionInfo.QueueItems.Contains(item))
                    continue;
                // If any checked item's info cannot be resolved, the method returns false at once,
                // even if later items would match.
                if (!DownloadUtilities.TryGetItemInfo(item, out info))
                    return false;
                if (item.IsMultiItem && info.SubItems != null)
                {
                    foreach (DliItem sItem in info.SubItems)
                    {
                        DliItemInfo sInfo;
                        if (DownloadUtilities.TryGetItemInfo(sItem, out sInfo))
                        {
                            if (HasMatchingStream(preset, sInfo))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                    // After the sub-items are checked, the loop moves to the next selected item;
                    // if a match was found, the loop condition ends it.
                    continue;
                }
                if (HasMatchingStream(preset, info))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private bool HasFailedItems()
        {
            DliItem item;
            DliItemInfo info;

            IEnumerator en = downloadList.Items.GetEnumerator();
            while (en.MoveNext())
            {
                item = (DliItem)en.Current;
                // A multi-item counts as failed only through a Failed sub-item, not through its
                // own state. Multi-items without info or SubItems are skipped.
                if (item.IsMultiItem)
                {
                    info = item.UserData as DliItemInfo;
                    if (info != null && info.SubItems != null)
                    {
                        foreach (DliItem sItem in info.SubItems)
                        {
                            if (sItem.State == DliItem.ItemState.Failed)
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (item.State == DliItem.ItemState.Failed)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void UpdateMenuState()
        {
            int itemsCount = downloadList.SelectedItems.Count;
            bool convertVisible;
            DliItemInfo info;

            // The open-folder entry follows the enabled state of the cancel button rather than the
            // selection.
            openFolderMenuItem.Enabled = IsControlEnabled(cancelButton);
            copyLinkMenuItem2.Enabled = HasActiveItems();
            removeSelectedMenuItem.Enabled = itemsCount > 0;
            clearMenuItem.Enabled = itemsCount > 0;
            // The file-open entry needs at least one failed item in the whole list and no pending
            // actions.
            fileOpenMenuItem.Enabled = HasFailedItems() && !actionsPending;
            removeFromListMenuItem.Enabled = itemsCount > 0;
            deleteMenuItem.Enabled = itemsCount > 0;
            importMenuItem.Enabled = itemsCount > 0;
            cancelMenuItem.Enabled = itemsCount > 0;
            // The check-update entry must already be visible and needs a selection.
            checkUpdateMenuItem.Enabled = checkUpdateMenuItem.Visible && itemsCount > 0;

            convertVisible = false;
            // The convert entry is shown only for exactly one selected item that has an output
            // file name and is Completed.
            if (itemsCount == 1)
            {
                info = downloadList.SelectedItems[0].UserData as DliItemInfo;
                if (info != null && !IsNullOrEmptyText(info.OutputFileNameAfterDownloading))
                {
                    convertVisible = downloadList.SelectedItems[0].State == DliItem.ItemState.Completed;
                    // The entry text is set whenever there is an output name, even if the item is
                    // not completed and the entry stays hidden. Video formats get the play-video
                    // text; other files get the play-audio text.
                    if (VideoDefs.IsVideoFormat(info.OutputFileNameAfterDownloading))
                        SetToolStripItemText(convertMenuItem, GetPlayDownloadedVideoText());
                    else
                        SetToolStripItemText(convertMenuItem, GetPlayDownloadedAudioFileText());
                }
            }
            convertMenuItem.Visible = convertVisible;

            propertiesMenuItem.Enabled = HasReadySelectedItem();
            optionsMenuItem.Enabled = AreSelectedItemsQueued();
            // The preset menu is rebuilt only when the options entry has just been enabled, so
            // that entry's Enabled value must be set first.
            if (optionsMenuItem.Enabled)
                RebuildPresetMenu();
            hideTrayMenuItem.Enabled = AreSelectedItemsReady();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private bool AreSelectedItemsReady()
        {
            foreach (DliItem item in downloadList.SelectedItems)
            {
                // Multi-items are ignored, so a selection made up only of multi-items, or an empty
                // selection, gives false.
                if (item.IsMultiItem)
                    continue;
                // A single Ready item is enough to return true.
                if (item.State == DliItem.ItemState.Ready)
                    return true;
            }
            return false;
        }
    }
}
