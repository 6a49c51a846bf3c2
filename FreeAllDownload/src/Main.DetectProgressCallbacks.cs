/*
 * Applies download-helper callbacks for detection results, download progress, measured speed and
 * playlist completion to the items of the main form. Each handler first checks InvokeRequired; if
 * it is set, the handler calls itself again through Invoke and returns, so list items and controls
 * are changed on the UI thread. The handler then resolves the item id `e`, and the sub-item id `m`
 * where there is one, to list entries. Playlist entries (IsMultiItem) keep their per-video state
 * in sub-items stored in the DliItemInfo held in UserData, and the container's duration, progress
 * and readiness are derived from those sub-items; single entries are updated directly. Afterwards
 * the handlers refresh the view, statistics, auto-download, command-line test logging and the app
 * extender as each case requires.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using DownloadHelpers;


namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Prepares a playlist container once its selection is known. It copies the selected
        /// videos' total duration into Duration, truncating it to an int, flags the sub-items as
        /// ready to download and refreshes the size estimate. Ids that are not in the list, and
        /// non-playlist items, are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessPlaylistItems(ulong e)
        {
            DliItem dliItem;
            VideoDownloadHelper.OnPlaylistCompletedEventHandler onPlaylistCompleted;

            // Invoke blocks until the UI thread has run this same method with the same argument.
            // The return stops the body from also running on the worker thread.
            if (InvokeRequired)
            {
                onPlaylistCompleted = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(ProcessPlaylistItems);

                Invoke(onPlaylistCompleted, new object[] { e });

                return;
            }

            if (!TryFindItemByIdInList(e, out dliItem)) 
                return;

            if (!dliItem.IsMultiItem)
                return;

            // UserData is cast with `as`, so every playlist item here is expected to carry a
            // DliItemInfo.
            dliItem.Duration = (int)(dliItem.UserData as DliItemInfo).SelectedVideosDuration;
            (dliItem.UserData as DliItemInfo).ItemsReadyToDownload = true;

            DownloadUtilities.UpdateEstimatedSize(dliItem, true);

            if (!IsStatManagerReady())
                return;

            if (pendingItems2.Contains(dliItem) || dliItem.IsMultiItem)
                return;

            if (ExtendedStatistics)
            {
                reportItemAdded(
                    (dliItem.UserData as DliItemInfo).UrlType,
                    (dliItem.UserData as DliItemInfo).OriginalUrl);
            }
            else
            {
                ReportMediaItemAdded((dliItem.UserData as DliItemInfo).UrlType);
            }
        }

        /// <summary>
        /// Does the same preparation as ProcessPlaylistItems. It then finishes the playlist row and
        /// reports the outcome, but only when no sub-item remains unfinished.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePlaylistCompleted(ulong e)
        {
            DliItem dliItem;
            VideoDownloadHelper.OnPlaylistCompletedEventHandler onPlaylistCompleted;

            if (InvokeRequired)
            {
                onPlaylistCompleted = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(HandlePlaylistCompleted);

                Invoke(onPlaylistCompleted, new object[] { e });

                return;
            }

            if (!TryFindItemByIdInList(e, out dliItem)) 
                return;

            if (!dliItem.IsMultiItem)
                return;

            dliItem.Duration = (int)(dliItem.UserData as DliItemInfo).SelectedVideosDuration;
            (dliItem.UserData as DliItemInfo).ItemsReadyToDownload = true;

            DownloadUtilities.UpdateEstimatedSize(dliItem, true);

            // While any sub-item is still unfinished, the row refresh and the outcome statistics
            // are deferred to a later completion callback.
            if (HasUnfinishedSubItems(dliItem))
                return;

            UpdateItemView(dliItem);

            if (!IsStatManagerReady())
                return;

            // A Completed playlist is reported with its original URL, and a Failed one with
            // LastError converted to int. Any other state reports nothing.
            if (dliItem.State == DliItem.ItemState.Completed)
            {
                reportItemDownloadedWithUrl(
                    (dliItem.UserData as DliItemInfo).UrlType,
                    (dliItem.UserData as DliItemInfo).OriginalUrl);
            }
            else if (dliItem.State == DliItem.ItemState.Failed)
            {
                statistics_onDownloadMediaItemFailed(
                    (int)(dliItem.UserData as DliItemInfo).LastError,
                    (dliItem.UserData as DliItemInfo).OriginalUrl);
            }
        }

        /// <summary>
        /// Handles a progress tick. `e` selects the top-level item, `m` the sub-item, and `o` is
        /// either a DownloadProgressData or a boxed double holding a percentage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDownloadProgress(ulong e, ulong m, object o)
        {
            DliItem currentDliItem, currentSubDliItem;
            float progress;
            double progressPercent;
            double currentSpeed = 0;
            VideoDownloadHelper.OnProgressEventHandler onProgress;

            if (InvokeRequired)
            {
                onProgress = new VideoDownloadHelper.OnProgressEventHandler(HandleDownloadProgress);

                Invoke(onProgress, new object[] { e, m, o});

                return;
            }

            // Speed is divided by 1024, so a dSpeed of 524288 is stored as 512. With a plain
            // double, currentSpeed stays 0, and the stored DownloadSpeed is left unchanged further
            // down.
            if (o is DownloadProgressData)
            {
                progressPercent = (o as DownloadProgressData).dProgress;
                currentSpeed = (o as DownloadProgressData).dSpeed / (1024);
            }
            else
            {
                progressPercent = (double)o;
            }

            // Only percentages in the range (0, 100] are applied. A tick of 0 or 105 returns
            // before UpdateProgress, so overall progress is not refreshed for it.
            if (progressPercent <= 0)
            {
                return;
            }

            if (progressPercent > 100)
            {
                return;
            }

            if (startButton.Visible)
            {
                return;
            }

            // The sub-item that is found may be null. A playlist with no matching sub-item passes
            // through neither branch below and only triggers the final UpdateProgress.
            if (!TryFindSubItem(e, m, out currentDliItem, out currentSubDliItem)) 
                return;

            // A paused sub-item keeps its state and progress. Otherwise the tick moves it to
            // Downloading, and the container's progress is recomputed from all of its sub-items
            // through CalculateProgress, which also gets the ConversionNeeded setting. That
            // progress is written into the status text from string 10790, and the container is
            // shown as Processing.
            if (currentDliItem.IsMultiItem && currentSubDliItem != null)
            {
                if (currentSubDliItem.State != DliItem.ItemState.Paused)
                {
                    currentSubDliItem.State = DliItem.ItemState.Downloading;
                    currentSubDliItem.Progress = (float)progressPercent;

                    if (currentSpeed > 0)
                    {
                        (currentSubDliItem.UserData as DliItemInfo).DownloadSpeed = currentSpeed;
                    }

                    progress = DownloadUtilities.CalculateProgress(currentDliItem, GetProvider().getBool(PropertyNames.ConversionNeeded.ToString()));

                    currentDliItem.Progress = progress;
                    currentDliItem.Status = string.Format(StringTable.Get(10790), progress);
                    currentDliItem.State = DliItem.ItemState.Processing;
                }
            }
            else if (!currentDliItem.IsMultiItem)
            {
                if (currentDliItem.State != DliItem.ItemState.Paused)
                {
                    currentDliItem.State = DliItem.ItemState.Downloading;
                    currentDliItem.Progress = (float)progressPercent;

                    if (currentSpeed > 0)
                    {
                        (currentDliItem.UserData as DliItemInfo).DownloadSpeed = currentSpeed;
                    }
                }
            }

            // Runs for every tick that passes the checks above, including ticks for paused items
            // whose values were not stored.
            UpdateProgress(false);
        }

        /// <summary>
        /// Merges a detection result into the list. `o` is a detected DliItem whose duration,
        /// title, user and thumbnail data are copied either onto the matching playlist sub-item or
        /// onto the single item itself. The handler then handles readiness, auto-download,
        /// command-line test logging, statistics and the extender size update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDetectCompleted(ulong e, ulong m, object o)
        {
            DliItem dliItem, nextDliItem, currentDliItem;
            VideoDownloadHelper.OnDetectCompletedEventHandler onDetectetCompleted;
            DliItemInfo itemInfo;
            TestResult testResult;

            if (InvokeRequired)
            {
                onDetectetCompleted = new VideoDownloadHelper.OnDetectCompletedEventHandler(HandleDetectCompleted);

                Invoke(onDetectetCompleted, new object[] { e, m, o });

                return;
            }

            // The cast happens before the null check; a null `o` casts to null, and the handler
            // returns once the lookup has succeeded.
            nextDliItem = (DliItem) o;

            if (!TryFindSubItem(e, m, out dliItem, out currentDliItem)) 
                return;

            if (o == null)
                return;

            WriteExtraDebugLogDBG(StringTable.Get(10754), dliItem);

            itemInfo = dliItem.UserData as DliItemInfo;

            // For a playlist, an existing thumbnail image is kept, while a non-empty thumbnail URL
            // replaces the old one and is downloaded to a temp location. The sub-item's preset
            // comes from the playlist's DefaultFormatForPlaylist.
            if (dliItem.IsMultiItem && currentDliItem != null)
            {
                currentDliItem.Duration = nextDliItem.Duration;

                if (currentDliItem.Thumbnail == null && nextDliItem.Thumbnail != null)
                {
                    currentDliItem.Thumbnail = nextDliItem.Thumbnail;
                }

                if (!string.IsNullOrEmpty(nextDliItem.ThumbnailUrl))
                {
                    currentDliItem.ThumbnailUrl = nextDliItem.ThumbnailUrl;

                    DownloadThumbnailToTemp(currentDliItem);
                }

                currentDliItem.Title = nextDliItem.Title;
                currentDliItem.User = nextDliItem.User;

                currentDliItem.State = DliItem.ItemState.Ready;

                DownloadUtilities.SetItemFileToUsePresetFor(
                    presetCollection2.Presets,
                    itemInfo.DefaultFormatForPlaylist,
                    currentDliItem,
                    GetProvider().getBool(PropertyNames.PreferMP4.ToString()));

                dliItem.Duration = (int)itemInfo.SelectedVideosDuration;

                if (!CommandLineHelper.AutoDownload)
                {
                    WriteTestLog(currentDliItem, TestResult.DetectionSuccess, false);
                }

                // Readiness is tied to position in the list: with 5 sub-items, the one at index 4
                // sets ItemsReadyToDownload, whatever order the detections arrive in.
                if (itemInfo.SubItems.IndexOf(currentDliItem) == itemInfo.SubItems.Count - 1)
                {
                    itemInfo.ItemsReadyToDownload = true;
                }

                DownloadUtilities.UpdateEstimatedSize(dliItem, true);
            }
            else if (!dliItem.IsMultiItem)
            {
                // For a single item, detection also sets InfoDetectedSuccessfully and picks a
                // preset from DesiredVideoQuality. It adopts the detected item's stream
                // definitions, sorted with proxyConfig, and takes the output folder from the
                // settings.
                dliItem.Duration = nextDliItem.Duration;

                dliItem.ThumbnailUrl = nextDliItem.ThumbnailUrl;

                if (dliItem.Thumbnail == null && nextDliItem.Thumbnail != null)
                {
                    dliItem.Thumbnail = nextDliItem.Thumbnail;
                }

                dliItem.Title = nextDliItem.Title;
                dliItem.User = nextDliItem.User;

                if (!string.IsNullOrEmpty(nextDliItem.YTArtworkPath))
                {
                    dliItem.YTArtworkPath = nextDliItem.YTArtworkPath;
                }

                itemInfo.InfoDetectedSuccessfully = true;

                DownloadUtilities.SetItemFileToUsePresetFor(
                    presetCollection2.Presets,
                    GetProvider().getInt(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString()),
                    dliItem,
                    GetProvider().getBool(PropertyNames.PreferMP4.ToString()));

                itemInfo.StreamDefs = (nextDliItem.UserData as DliItemInfo).StreamDefs;
                itemInfo.StreamDefs.Sort(proxyConfig);

                itemInfo.OutputFolder = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());

                dliItem.State = DliItem.ItemState.Ready;

                UpdateStartButton();
                UpdateEmptyState();
                getBannerParamsAndShowBannerInThread(3000);

                // Command-line auto-download needs both a URL source (direct URLs or a URL file)
                // and the AutoDownload flag. The settings flag or a shown banner also starts the
                // download.
                bool commandLineAutoDownload =
                    (!string.IsNullOrEmpty(CommandLineHelper.Urls) || !string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath))
                    && CommandLineHelper.AutoDownload;

                if (GetProvider().getBool(PropertyNames.AutoDownload.ToString())
                    || commandLineAutoDownload
                    || bannerShown)
                {
                    // The file-name index is assigned before ProcessDownloads starts the item.
                    AssignFileNameIndex(dliItem);
                    ProcessDownloads(dliItem);
                }
            }

            // Test logging runs only outside command-line auto-download mode, and for a playlist
            // only when its last-index sub-item is detected. A playlist is logged as Pending and a
            // single item as Completed.
            if (!CommandLineHelper.AutoDownload)
            {
                if (!dliItem.IsMultiItem
                    || itemInfo.SubItems.IndexOf(currentDliItem) == itemInfo.SubItems.Count - 1)
                {
                    testResult = dliItem.IsMultiItem ? TestResult.Pending : TestResult.Completed;

                    if (CommandLineHelper.RemoveUrlAfterProcessing)
                    {
                        try
                        {
                            // If removing the item throws, the same result is logged with false
                            // instead of true.
                            RemoveItems(new List<DliItem>(1) { dliItem });

                            WriteTestLog(dliItem, testResult, true);
                        }
                        catch (Exception)
                        {
                            WriteTestLog(dliItem, testResult, false);
                        }
                    }
                    else
                    {
                        WriteTestLog(dliItem, testResult, true);
                    }

                    // Exits when the Exit flag is set and no active items remain.
                    if (!HasActiveItems() && CommandLineHelper.Exit)
                    {
                        ExitApplication();
                    }
                }
            }

            // Statistics are reported only for single items that are not waiting in the pending
            // list; the URL is sent only with the extended statistics method (ExtendedStatistics).
            if (IsStatManagerReady()
                && !pendingItems2.Contains(dliItem)
                && !dliItem.IsMultiItem)
            {
                if (ExtendedStatistics)
                {
                    reportItemAdded(itemInfo.UrlType, itemInfo.OriginalUrl);
                }
                else
                {
                    ReportMediaItemAdded(itemInfo.UrlType);
                }
            }

            // A DummyExtender is skipped. Any other extender receives the estimated total size in
            // MB.
            if (!(appExtender is DummyExtender))
            {
                appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateTotalSizeMb(), null, null);
            }
        }

        /// <summary>
        /// Stores a measured speed `o`. For a playlist it goes on the sub-item; for a single item
        /// it goes on the item itself. A playlist with no matching sub-item is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSpeedCalculated(ulong e, ulong m, double o)
        {
            DliItem dliItem, nextDliItem;
            DliItemInfo itemInfo;
            VideoDownloadHelper.OnCalcDownloadSpeedEventHandler onCalcDowloadSpeed;

            if (InvokeRequired)
            {
                onCalcDowloadSpeed = new VideoDownloadHelper.OnCalcDownloadSpeedEventHandler(HandleSpeedCalculated);

                Invoke(onCalcDowloadSpeed, new object[] { e, m, o});

                return;
            }

            if (!TryFindSubItem(e, m, out dliItem, out nextDliItem)) 
                return;

            if (dliItem.IsMultiItem && nextDliItem != null)
            {
                itemInfo = nextDliItem.UserData as DliItemInfo;
                itemInfo.DownloadSpeed = o;
                return;
            }

            if (!dliItem.IsMultiItem)
            {
                itemInfo = dliItem.UserData as DliItemInfo;
                itemInfo.DownloadSpeed = o;
            }
        }
    }
}
