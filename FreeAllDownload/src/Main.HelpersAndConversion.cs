/*
 * Lazily builds and caches the media converter, the download and detect helpers and the playlist
 * parser, subscribing this form's handlers to their events at creation. Builds the web proxy from
 * the provider's proxy settings. Handles the converter's progress and completion events: each
 * handler first re-posts itself to the UI thread, then looks up the item by conversion job id.
 * Single items and playlist sub-items take separate branches. On completion the handler records
 * timing, fetches subtitles, marks the item done, may delete the pre-conversion file and write
 * test logs, and continues post-download work once every item is finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using DownloadHelpers;

namespace FreeAllDownload
{

    public partial class Main : DvsMain
    {
        /// <summary>
        /// Creates the converter on first call and returns the cached instance afterwards. The
        /// override flag and priority are read only at creation, so a cached converter keeps the
        /// values it started with.
        /// </summary>
        private MediaConverter CreateConverter()
        {
            if (converter == null)
            {
                converter = new MediaConverter(Log);
                converter.overrideExistingFiles = GetProvider().getBool(PropertyNames.OverrideExistingFiles.ToString());
                // convPriority is set through the type name rather than the instance, so the value
                // applies to MediaConverter as a whole.
                MediaConverter.convPriority = GetProvider().getInt(PropertyNames.ConversionPriority.ToString());
                // Subscriptions sit inside the null check, so repeated calls never attach a
                // handler twice.
                converter.errorEventHandler += new MediaConverter.OnErrorEventHandler(HandleConversionError);
                converter.completedEventHandler += new MediaConverter.OnCompletedEventHandler(OnConversionCompleted);
                converter.outputNameChanged += new MediaConverter.OnOutputNameChangedEventHandler(SetConvertedFileName);
                converter.conversionStartEventHandler += new MediaConverter.OnConversionStartEventHandler(FlvConvert_OnStarted);
                converter.progressEventHandler += new MediaConverter.OnProgressEventHandler(OnConversionProgress);
            }

            return converter;

        }

        /// <summary>
        /// The output extension comes from the preset selected when the helper is first built, or
        /// an empty string if none is selected. It is not refreshed on later calls.
        /// </summary>
        private VideoDownloadHelper CreateDownloadHelper()
        {
            if (downloadHelper == null)
            {
                downloadHelper = new VideoDownloadHelper(
                    GetProvider(),
                     GetSelectedPreset() != null ? GetSelectedPreset().Extension : "",
                    Log);

                downloadHelper.progressEventHandler += HandleDownloadProgress;
                downloadHelper.downloadCompletedEventHandler += HandleDownloadCompleted;

                downloadHelper.errorEventHandler += HandleDownloadError;
                downloadHelper.detectCompletedEventHandler += HandleDetectCompleted;

                downloadHelper.playlistDownloadCompletedEventHandler += HandlePlaylistCompleted;
                // The full-complete event leads into ContinuePostDownload, which conversion
                // completion can also reach.
                downloadHelper.fullCompleteEventHandler += ContinuePostDownload;
                downloadHelper.calcDownloadSpeedEventHandler += HandleSpeedCalculated;
            }

            return downloadHelper;
        }

        /// <summary>
        /// A second, separate helper used for detection only. It shares the error and
        /// detect-completed handlers with the download helper, and sends playlist detection results
        /// to ProcessPlaylistItems.
        /// </summary>
        private VideoDownloadHelper CreateDetectHelper()
        {
            if (detectHelper == null)
            {
                detectHelper = new VideoDownloadHelper(
                    GetProvider(),
                     GetSelectedPreset() != null ? GetSelectedPreset().Extension : "",
                    Log);

                detectHelper.errorEventHandler += HandleDownloadError;
                detectHelper.playlistDetectCompletedEventHandler += ProcessPlaylistItems;
                detectHelper.detectCompletedEventHandler += HandleDetectCompleted;
            }

            return detectHelper;
        }

        /// <summary>
        /// Cached like the helpers above; each parse completion is handed to ProcessUrlEntry.
        /// </summary>
        private PlaylistParser GetPlaylistParser()
        {
            if (playlistParser == null)
            {
                playlistParser = new PlaylistParser(Log);
                playlistParser.completedEventHandler += ProcessUrlEntry;
            }

            return playlistParser;
        }

        #region Communication with Provider

        /// <summary>
        /// Rebuilds the proxy on every call, clearing the cached field first. Returns null when no
        /// address is configured or construction fails.
        /// </summary>
        protected override WebProxy GetWebProxy()
        {
            string proxyAdress;
            int proxyPort;
            string username;
            string password;
            NetUtils.ProxyConfiguration proxyConfiguration;

            webProxy = null;
            proxyAdress = "";
            proxyPort = WebDefs.kDefaultProxyPort;
            username = "";
            password = "";

            // The stored setting is an int, default 1, cast to the enum. A mode other than system
            // or manual leaves the address empty, so no proxy is created.
            proxyConfiguration = (NetUtils.ProxyConfiguration)GetProvider().get<int>(Defs.CommonPN.UseProxy.ToString(), 1);

            if (proxyConfiguration == NetUtils.ProxyConfiguration.SystemProxy)
            {
                proxyAdress = GetProvider().get<string>(Defs.PN.SystemProxyAddress.ToString(), "");
                // A port that is not an integer falls back to 80; for example "abc" gives 80, not
                // kDefaultProxyPort.
                proxyPort = FormattingFunctions.StrToIntDef(GetProvider().getString(Defs.PN.SystemProxyPort.ToString()), 80);
                username = GetProvider().getString(Defs.PN.SystemProxyUserName.ToString());
                password = GetProvider().getString(Defs.PN.SystemProxyPassword.ToString());
            }
            else if (proxyConfiguration == NetUtils.ProxyConfiguration.ManualProxy)
            {
                proxyAdress = GetProvider().getString(Defs.PN.ProxyAddress.ToString());
                proxyPort = FormattingFunctions.StrToIntDef(GetProvider().getString(Defs.PN.ProxyPort.ToString()), 80);
                username = GetProvider().getString(Defs.PN.ProxyUserName.ToString());
                password = GetProvider().getString(Defs.PN.ProxyPassword.ToString());
            }

            try
            {
                if (!string.IsNullOrEmpty(proxyAdress))
                {
                    // webProxy is assigned only after the constructor succeeds. Credentials are
                    // attached only when a user name is set, and the password may be empty.
                    webProxy = new WebProxy(NetUtils.MakeFullAdress(proxyAdress, proxyPort.ToString()));
                    if (!string.IsNullOrEmpty(username))
                        webProxy.Credentials = new NetworkCredential(username, password);
                }
            }
            catch (Exception ex)
            {
                // Construction errors are logged and swallowed, leaving the field null.
                Log.Debug($"proxy type:{proxyConfiguration.ToString()}, Proxy Address: {proxyAdress}, PORT {proxyPort}");
                Log.Debug(ex.Message);
            }

            return webProxy;
        }


        #endregion

        #region Converter callback
        /// <summary>
        /// Updates one item's conversion progress. For a playlist, it updates the sub-item and
        /// recomputes the parent's overall progress.
        /// </summary>
        private void OnConversionProgress(UInt64 jobId, double percentsComplete)
        {
            DliItem convItem;
            DliItem sourceDliItem;
            float progress;

            if (InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so this worker
                // thread never waits on the form.
                this.BeginInvoke(
                    new MediaConverter.OnProgressEventHandler(OnConversionProgress), new object[] { jobId, percentsComplete });
                return;
            }

            // Progress that arrives while the start button is visible is discarded without
            // touching any item.
            if (startButton.Visible)
                return;

            // Only values in (0, 100] are used; 0 and 100.5 are dropped, 100 is kept.
            if (percentsComplete <= 0 || percentsComplete > 100)
                return;

            // Unknown job ids are ignored. For playlists, sourceDliItem is the sub-item being
            // converted.
            if (!TryFindItemByConversion(jobId, out convItem, out sourceDliItem))
                return;

            if (!convItem.IsMultiItem)
            {
                convItem.State = DliItem.ItemState.Converting;
                convItem.Progress = (float)percentsComplete;
                UpdateProgress(false);
                return;
            }

            // The sub-item gets the raw percentage. The parent's progress is derived from its
            // sub-items by CalculateProgress, clamped at 0, while the status text shows the
            // unclamped value.
            sourceDliItem.State = DliItem.ItemState.Converting;
            sourceDliItem.Progress = (float)percentsComplete;

            progress = DownloadUtilities.CalculateProgress(convItem, GetProvider().getBool(PropertyNames.ConversionNeeded.ToString()));

            convItem.Progress = progress > 0 ? progress : 0;
            convItem.Status = String.Format(CommonRes.ConversionStopFormat, progress);
            convItem.State = DliItem.ItemState.Processing;
        }

        /// <summary>
        /// Finishes one conversion job and handles whatever completes with it.
        /// </summary>
        private void OnConversionCompleted(UInt64 jobId)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(
                    new MediaConverter.OnCompletedEventHandler(OnConversionCompleted), new object[] { jobId });
                return;
            }

            DliItem item;
            DliItem srcDliItem;
            if (!TryFindItemByConversion(jobId, out item, out srcDliItem))
                return;

            DliItemInfo info = item.UserData as DliItemInfo;

            if (item.IsMultiItem)
            {
                DliItemInfo subinfo = srcDliItem.UserData as DliItemInfo;
                // Conversion time is measured from the sub-item's own start time, not the
                // parent's.
                subinfo.ConversionTime = DateTime.Now - subinfo.StartConversionTime;
                WriteExtraDebugLog(srcDliItem);

                if (GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
                    DownloadCaptionFiles(srcDliItem);

                srcDliItem.State = DliItem.ItemState.Completed;
                MarkDownloaded(srcDliItem);

                // The pre-conversion file is deleted unless originals are kept; a failed delete is
                // only logged.
                if (!GetProvider().getBool(Defs.PN.SaveOriginalFiles.ToString()))
                {
                    try
                    {
                        File.Delete(subinfo.OutputFileNameAfterDownloading);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"cannot delete file {subinfo.OutputFileNameAfterDownloading}, exception {ex.ToString()}");
                    }
                }

                ApplyArtworkToConversion(srcDliItem);
                WriteTestLog(srcDliItem, TestResult.ConversionSuccess, true);

                // The parent view refreshes only when this sub-item is the last one in
                // CheckedSubItems. With three checked sub-items, only the one at index 2 triggers
                // it, whichever finishes last.
                if (info.CheckedSubItems.IndexOf(srcDliItem) == info.CheckedSubItems.Count - 1)
                    UpdateItemView(item);
            }
            else
            {
                info.ConversionTime = DateTime.Now - info.StartConversionTime;
                WriteExtraDebugLog(item);

                if (GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
                    DownloadCaptionFiles(item);

                // Only single items increase completedDownloadCount here.
                completedDownloadCount++;
                // The state becomes Completed before the view is updated, so that update records
                // the item among the completed ones.
                item.State = DliItem.ItemState.Completed;
                UpdateItemView(item);
                MarkDownloaded(item);
                ApplyArtworkToConversion(item);

                // In this branch artwork is applied before the original is deleted; in the
                // playlist branch the delete comes first.
                if (!GetProvider().getBool(Defs.PN.SaveOriginalFiles.ToString()))
                {
                    try
                    {
                        File.Delete(info.OutputFileNameAfterDownloading);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"cannot delete file {info.OutputFileNameAfterDownloading}, exception {ex.ToString()}");
                    }
                }
            }

            m_bShowOfferScreen = true;

            // The same last-index rule makes the top-level test result get written once per
            // playlist. Single items always reach this block.
            if (!item.IsMultiItem || info.CheckedSubItems.IndexOf(srcDliItem) == info.CheckedSubItems.Count - 1)
            {
                TestResult testResult = item.IsMultiItem ? TestResult.PlaylistSuccess : TestResult.Success;
                // When removal throws, the failure is logged and the test result is recorded as
                // unsuccessful.
                if (CommandLineHelper.RemoveUrlAfterProcessing)
                {
                    try
                    {
                        RemoveItems(new List<DliItem> { item });
                        WriteTestLog(item, testResult, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("Error get service: " + ex.ToString());
                        WriteTestLog(item, testResult, false);
                    }
                }
                else
                    WriteTestLog(item, testResult, true);
            }

            // Post-download work starts only after every item has finished, not after each
            // conversion.
            if (AreAllItemsFinished())
                ContinuePostDownload();
        }

        #endregion
    }
}
