/*
 * Manages the queue state of download items in the main form. It checks disk space before an item
 * is accepted, and it moves items and their checked sub-items between Ready, Enqueued,
 * Downloading, Processing and Paused. AddItem gates each new item on HasEnoughDiskSpace, then
 * enqueues or stops it according to its state and records it in pendingItems. Pause and resume
 * requests go through the helper returned by CreateDownloadHelper, after which PauseItemTree or
 * StartItem bring the parent and sub-item states into line. Callers set the item's own state
 * before calling PauseDownload or ResumeDownload, and the tree methods change only the states they
 * test for.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.SlibPinv;
using System.Windows.Forms.Design;
using AlnoZa.TroubleShooter;
using AlnoZa.RockIdHelper;
using Newtonsoft.Json;
using TagAdapter;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region funcs

        /// <summary>
        /// Returns whether the target drive has strictly more free bytes than totalSize, which is
        /// also handed back for the caller's message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasEnoughDiskSpace(DliItem current, out ulong totalSize)
        {
            totalSize = 0;

            DliItemInfo itemInfo = null;

            if (current != null)
            {
                // Without info there is no size to compare, so the item passes and totalSize stays
                // 0.
                if (!DownloadUtilities.TryGetItemInfo(current, out itemInfo))
                    return true;

                totalSize = itemInfo.SelectedVideosSize;
            }
            else
            {
                // With no item given, the selected sizes of every list item still in progress are
                // summed; items whose info can't be found add nothing.
                foreach (DliItem x in downloadList.Items)
                {
                    if (x.State == DliItem.ItemState.Completed ||
                        x.State == DliItem.ItemState.Cancelled ||
                        x.State == DliItem.ItemState.Failed)
                    {
                        continue;
                    }

                    DliItemInfo info;

                    if (DownloadUtilities.TryGetItemInfo(x, out info))
                        totalSize += info.SelectedVideosSize;
                }
            }

            // The item's own output folder is used when its info was found; in the all-items case
            // itemInfo stays null, so the configured output folder is read instead.
            ulong freeSpace = itemInfo != null ? FileUtils.GetFreeSpaceOnDriveEx(itemInfo.OutputFolder) : FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());

            // A free-space result of 0 is treated as an unusable folder: the OutputFolder setting
            // is reset to the default and free space is read again from it.
            if (0 == freeSpace)
            {
                GetProvider().set(Defs.PN.OutputFolder.ToString(), defaultOutputFolder);

                freeSpace = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
            }


            // The comparison is strict, so 500 MB free against 500 MB needed gives false.
            return freeSpace > totalSize;
        }
        #endregion

        /// <summary>
        /// Returns true for every info passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AcceptItemInfo(DliItemInfo info)
        {
            return true;
        }

        /// <summary>
        /// A rejected item never reaches pendingItems. An accepted item is added whatever its
        /// state, but only PreReady, Ready and Paused items get a state change first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddItem(DliItem item)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17116));
            }

            ulong totalSize;

            if (!HasEnoughDiskSpace(item, out totalSize))
            {
                // The not-enough-space text gets one substring replaced, then it is formatted with
                // the needed size as argument 0 and the output folder's drive root as argument 1.
                MessageBox.Show(
                    string.Format(
                        ((string)GetNotEnoughSpaceText()).Replace(StringTable.StringTable.GetString(17150), StringTable.StringTable.GetString(17158)),
                        AlnoZa.Utils.U.ToSmartSizeString(totalSize, false),
                        GetDirectoryRootPath(getOutputFolder())),
                    GetMessageCaption(),
                    MessageBoxButtons.OK, MessageBoxIcon.Information
                );

                CleanupOutputFiles(null);
                // Returning here skips the state switch and pendingItems, so the item is not
                // queued.
                return;
            }

            switch (item.State)
            {
                case DliItem.ItemState.PreReady:
                case DliItem.ItemState.Ready:
                    // Sub-items are marked Enqueued before the parent is handed to QueueDownload.
                    EnqueueSubItems(item);
                    QueueDownload(item, false);
                    break;

                case DliItem.ItemState.Paused:
                    StopPausedItems(item);
                    break;
            }

            pendingItems.Add(item);
            RefreshItemStatus(item);
        }

        /// <summary>
        /// The parent becomes Enqueued even when it is not a multi item. For a multi item, only
        /// checked sub-items in Ready move to Enqueued, so paused, finished or unchecked ones keep
        /// their state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnqueueSubItems(DliItem item)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17164));
            }

            item.State = DliItem.ItemState.Enqueued;

            if (!item.IsMultiItem)
                return;

            DliItemInfo info;

            if (DownloadUtilities.TryGetItemInfo(item, out info))
            {
                if (info.SubItems != null)
                {
                    foreach (DliItem x in info.CheckedSubItems)
                    {
                        if (x.State == DliItem.ItemState.Ready)
                        {
                            x.State = DliItem.ItemState.Enqueued;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PauseDownload(DliItem item)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17224));
            }

            // Only a result of 0 leads on to PauseItemTree. The state the caller set beforehand
            // stays either way.
            int result = CreateDownloadHelper().PauseItem(item);

            if (result == 0)
                PauseItemTree(item);
        }

        /// <summary>
        /// With a positive subItemId on a multi item, only that sub-item is paused, and only when
        /// it is Downloading. The parent is left untouched even if the sub-item isn't found. A
        /// subItemId of 0 targets the item itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PauseDownloadingItem(DliItem item, ulong subItemId)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17276));
            }

            DliItemInfo info;

            if (subItemId > 0 && DownloadUtilities.TryGetItemInfo(item, out info) && item.IsMultiItem)
            {
                DliItem subItem;

                if (DownloadUtilities.TryFindItemById(subItemId, info.SubItems, out subItem) &&
                    subItem.State == DliItem.ItemState.Downloading)
                {
                    // Setting Paused before PauseDownload means PauseItemTree leaves this item's
                    // own state alone and works only on its sub-items.
                    subItem.State = DliItem.ItemState.Paused;
                    PauseDownload(subItem);
                }

                return;
            }

            if (item.State == DliItem.ItemState.Downloading)
            {
                item.State = DliItem.ItemState.Paused;
                PauseDownload(item);
            }
        }

        /// <summary>
        /// Items with MergerKind.None have no sub-items to walk, so only their own state changes.
        /// Checked sub-items that were Enqueued go back to Ready, which lets StartItem or
        /// EnqueueSubItems queue them again later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PauseItemTree(DliItem item)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17342));
            }

            if (item.State == DliItem.ItemState.Downloading ||
                item.State == DliItem.ItemState.Processing ||
                item.State == DliItem.ItemState.Enqueued)
            {
                item.State = DliItem.ItemState.Paused;
            }

            if ((MergerKind)item.Kind == MergerKind.None)
                return;

            DliItemInfo info;

            if (DownloadUtilities.TryGetItemInfo(item, out info))
            {
                if (info.SubItems != null)
                {
                    foreach (DliItem x in info.CheckedSubItems)
                    {
                        if (x.State == DliItem.ItemState.Downloading)
                        {
                            x.State = DliItem.ItemState.Paused;
                        }
                        else if (x.State == DliItem.ItemState.Enqueued)
                        {
                            x.State = DliItem.ItemState.Ready;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResumeDownload(DliItem item)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17396));
            }

            // StartItem runs whatever the helper returns; a nonzero result is only logged.
            int result = CreateDownloadHelper().ResumeItem(item);

            StartItem(item);

            if (result != 0)
            {
                Log.Debug(StringTable.StringTable.GetString(17450) + result);
            }
        }

        /// <summary>
        /// Mirrors PauseDownloadingItem. A positive subItemId on a multi item resumes only that
        /// sub-item, when it is Paused. Otherwise the item itself is resumed, when Paused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResumeDownloadingItem(DliItem item, ulong subItemId)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17500));
            }

            DliItemInfo info;

            if (subItemId > 0 && DownloadUtilities.TryGetItemInfo(item, out info) && item.IsMultiItem)
            {
                DliItem subItem;

                if (DownloadUtilities.TryFindItemById(subItemId, info.SubItems, out subItem) &&
                    subItem.State == DliItem.ItemState.Paused)
                {
                    // Setting Downloading first means StartItem's Paused and Ready checks leave a
                    // non-merger sub-item unchanged.
                    subItem.State = DliItem.ItemState.Downloading;
                    ResumeDownload(subItem);
                }

                return;
            }

            if (item.State == DliItem.ItemState.Paused)
            {
                item.State = DliItem.ItemState.Downloading;
                ResumeDownload(item);
            }
        }

        /// <summary>
        /// For a merger item, the parent is set to Processing regardless of its current state. Its
        /// checked sub-items go from Paused to Downloading and from Ready to Enqueued. A non-merger
        /// item changes only its own state, and only from Paused or Ready.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartItem(DliItem item)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(17568));
            }

            if ((MergerKind)item.Kind == MergerKind.None)
            {
                if (item.State == DliItem.ItemState.Paused)
                {
                    item.State = DliItem.ItemState.Downloading;
                }
                else if (item.State == DliItem.ItemState.Ready)
                {
                    item.State = DliItem.ItemState.Enqueued;
                }

                return;
            }

            item.State = DliItem.ItemState.Processing;

            DliItemInfo info;

            if (DownloadUtilities.TryGetItemInfo(item, out info))
            {
                if (info.SubItems != null)
                {
                    foreach (DliItem x in info.CheckedSubItems)
                    {
                        if (x.State == DliItem.ItemState.Paused)
                        {
                            x.State = DliItem.ItemState.Downloading;
                        }
                        else if (x.State == DliItem.ItemState.Ready)
                        {
                            x.State = DliItem.ItemState.Enqueued;
                        }
                    }
                }
            }
        }
    }
}
