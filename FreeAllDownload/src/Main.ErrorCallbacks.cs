/*
 * Handles conversion and download failure callbacks for the main window. Each handler first
 * re-runs itself on the UI thread when needed. It then finds the item, and the sub-item for
 * playlists, stores the error code and a message on its DliItemInfo, reports the result, marks it
 * Failed and writes a test log entry. When a single item fails, or a multi-item's last checked
 * sub-item fails, a whole-item test result is logged, after removing the item if
 * RemoveUrlAfterProcessing is set. Statistics are then updated, and ContinuePostDownload runs once
 * AreAllItemsFinished is true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlnoZa.AppFx;
using System.Runtime.CompilerServices;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleConversionError(ulong conversionId, int errorCode)
        {
            // Off the UI thread, the call goes through Invoke with the same arguments and this
            // invocation returns at once, so everything below runs only on the UI thread.
            if (InvokeRequired)
            {
                MediaConverter.OnErrorEventHandler handler = new MediaConverter.OnErrorEventHandler(HandleConversionError);
                Invoke(handler, new object[] { conversionId, errorCode });
                return;
            }

            DliItem item;
            DliItem subItem;
            // An unknown conversion id is ignored without logging or touching statistics.
            if (!TryFindItemByConversion(conversionId, out item, out subItem))
                return;

            DliItemInfo itemInfo = item.UserData as DliItemInfo;
            string error;

            if (item.IsMultiItem)
            {
                DliItemInfo subItemInfo = subItem.UserData as DliItemInfo;
                // The sub-item is marked Completed before its result is sent and becomes Failed
                // only after sendItemConvertResult returns.
                subItem.State = DliItem.ItemState.Completed;
                subItemInfo.LastError = (uint)errorCode;

                // The stored message falls back to the generic conversion text when no description
                // exists for the code. sendItemConvertResult always receives the generic text,
                // whatever the description.
                error = GetErrorDescription(subItemInfo.LastError);
                if (string.IsNullOrEmpty(error))
                    error = (string)GetConversionErrorText();
                subItemInfo.LastErrorMessage = error;

                sendItemConvertResult(subItem, subItemInfo.LastError, (string)GetConversionErrorText());
                subItem.State = DliItem.ItemState.Failed;
                WriteTestLog(subItem, TestResult.ConversionFailed, true);

                // The view refreshes only when the failed sub-item sits at position VideoCount - 1
                // in SubItems. For example, with VideoCount 5, only index 4 triggers
                // UpdateItemView.
                int index = itemInfo.SubItems.IndexOf(subItem);
                if (index == item.VideoCount - 1)
                    UpdateItemView(item);
            }
            else
            {
                itemInfo.LastError = (uint)errorCode;

                error = GetErrorDescription(itemInfo.LastError);
                if (string.IsNullOrEmpty(error))
                    error = (string)GetConversionErrorText();
                itemInfo.LastErrorMessage = error;

                sendItemConvertResult(item, itemInfo.LastError, (string)GetConversionErrorText());
                item.State = DliItem.ItemState.Failed;
            }

            // Send test report for the whole item once its last checked sub-item is processed
            if (!item.IsMultiItem || itemInfo.CheckedSubItems.IndexOf(subItem) == itemInfo.CheckedSubItems.Count - 1)
            {
                // A multi-item is reported as a failed playlist, while a single item is reported
                // as a failed conversion.
                var result = item.IsMultiItem ? TestResult.PlaylistFailed : TestResult.ItemConversionFailed;
                // In this mode the item is removed before logging. The last WriteTestLog argument
                // is true when removal succeeded and false when it threw; the exception is only
                // logged.
                if (CommandLineHelper.RemoveUrlAfterProcessing)
                {
                    try
                    {
                        RemoveItems(new List<DliItem> { item });
                        WriteTestLog(item, result, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("Failed to remove item.\n" + ex.ToString());
                        WriteTestLog(item, result, false);
                    }
                }
                else
                {
                    WriteTestLog(item, result, true);
                }
            }

            // stat
            if (IsStatManagerReady())
                statistics_onConvertMediaItemFailed(errorCode);

            // Post-download work starts only after every item has finished, so this check runs on
            // every failure.
            if (AreAllItemsFinished())
                ContinuePostDownload();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDownloadError(ulong itemId, ulong subItemId, int errorCode)
        {
            // Compared with the freshly stored LastError to decide whether ReportSignatureError is
            // called with URLs split from the existing message.
            const uint SignatureErrorCode = 4003;

            if (InvokeRequired)
            {
                VideoDownloadHelper.OnErrorEventHandler handler = new VideoDownloadHelper.OnErrorEventHandler(HandleDownloadError);
                Invoke(handler, new object[] { itemId, subItemId, errorCode });
                return;
            }

            string error;
            DliItem item;
            DliItem subItem;
            DliItemInfo parent;
            DliItemInfo childInfo;
            IList<string> urls;

            // If the item or sub-item cannot be found, the callback is dropped before anything is
            // logged.
            if (!TryFindSubItem(itemId, subItemId, out item, out subItem))
            {
                return;
            }

            Log.Debug("Download error: " + errorCode);

            parent = item.UserData as DliItemInfo;

            // A multi-item whose sub-item is null skips both branches, so only the whole-item
            // report, statistics and post-download steps apply.
            if (item.IsMultiItem && subItem != null)
            {
                childInfo = subItem.UserData as DliItemInfo;
                childInfo.DownloadSpeed = 0;
                childInfo.LastError = (uint)errorCode;

                // The signature check reads the child's code just stored, so a sub-item failure
                // reports URLs when it is 4003 and the child's message splits into URLs.
                if (childInfo.LastError == SignatureErrorCode && TrySplitUrls(childInfo.LastErrorMessage, out urls))
                    ReportSignatureError(urls);

                // A message already on the child is kept; otherwise the text for its code is set.
                if (string.IsNullOrEmpty(childInfo.LastErrorMessage))
                {
                    error = GetErrorDescription(childInfo.LastError);
                    if (string.IsNullOrEmpty(error))
                        error = (string)GetDownloadingErrorText();
                    childInfo.LastErrorMessage = error;
                }

                sendItemConvertResult(subItem, childInfo.LastError, (string)GetDownloadingErrorText());
                subItem.State = DliItem.ItemState.Failed;

                // A child without stream definitions is logged as VideoNotFound; otherwise it is
                // logged as DownloadFailed.
                WriteTestLog(subItem, childInfo.StreamDefs == null || childInfo.StreamDefs.Count == 0 ? TestResult.VideoNotFound : TestResult.DownloadFailed, true);

                // Any output file already written is deleted. A failed delete is logged and does
                // not stop the rest of the error handling.
                if (File.Exists(childInfo.OutputFileNameAfterDownloading))
                {
                    try
                    {
                        File.Delete(childInfo.OutputFileNameAfterDownloading);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("Failed to delete " + childInfo.OutputFileNameAfterDownloading);
                        Log.Debug(ex.ToString());
                    }
                }

                // When the failed sub-item is last in SubItems, the parent is flagged ready to
                // download and its estimated size is recomputed, so the failure still completes
                // the playlist's preparation.
                if (parent.SubItems.IndexOf(subItem) == parent.SubItems.Count - 1)
                {
                    parent.ItemsReadyToDownload = true;
                    DownloadUtilities.UpdateEstimatedSize(item, false);
                }
            }
            else if (!item.IsMultiItem)
            {
                // Here the signature check runs before DownloadSpeed is zeroed. The order differs
                // from the sub-item branch, but no other state changes in between.
                parent.LastError = (uint)errorCode;

                if (parent.LastError == SignatureErrorCode && TrySplitUrls(parent.LastErrorMessage, out urls))
                    ReportSignatureError(urls);

                parent.DownloadSpeed = 0;

                if (string.IsNullOrEmpty(parent.LastErrorMessage))
                {
                    error = GetErrorDescription(parent.LastError);
                    if (string.IsNullOrEmpty(error))
                        error = (string)GetDownloadingErrorText();
                    parent.LastErrorMessage = error;
                }

                sendItemConvertResult(item, parent.LastError, (string)GetDownloadingErrorText());
                item.State = DliItem.ItemState.Failed;

                if (File.Exists(parent.OutputFileNameAfterDownloading))
                {
                    try
                    {
                        File.Delete(parent.OutputFileNameAfterDownloading);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("Failed to delete " + parent.OutputFileNameAfterDownloading);
                        Log.Debug(ex.ToString());
                    }
                }
            }

            // Send test report for the whole item once its last checked sub-item is processed
            if (!item.IsMultiItem || parent.CheckedSubItems.IndexOf(subItem) == parent.CheckedSubItems.Count - 1)
            {
                // A playlist always reports PlaylistFailed. A single item reports VideoNotFound
                // when it has no stream definitions and DownloadFailed otherwise.
                TestResult result;
                if (item.IsMultiItem)
                    result = TestResult.PlaylistFailed;
                else if (parent.StreamDefs == null || parent.StreamDefs.Count == 0)
                    result = TestResult.VideoNotFound;
                else
                    result = TestResult.DownloadFailed;

                // Removal and logging follow the same pattern as in conversion errors: the final
                // WriteTestLog flag shows whether RemoveItems completed.
                if (CommandLineHelper.RemoveUrlAfterProcessing)
                {
                    try
                    {
                        RemoveItems(new List<DliItem> { item });
                        WriteTestLog(item, result, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("Download restart failed.\n" + ex.ToString());
                        WriteTestLog(item, result, false);
                    }
                }
                else
                {
                    WriteTestLog(item, result, true);
                }
            }

            // stat
            if (IsStatManagerReady())
            {
                // Statistics carry the source URL only for single items; playlists pass an empty
                // string.
                if (item.IsMultiItem)
                    statistics_onDownloadMediaItemFailed(errorCode, "");
                else
                    statistics_onDownloadMediaItemFailed(errorCode, parent.OriginalUrl);
            }

            // As with conversion failures, the post-download step runs once all items have
            // finished.
            if (AreAllItemsFinished())
                ContinuePostDownload();
        }
    }
}
