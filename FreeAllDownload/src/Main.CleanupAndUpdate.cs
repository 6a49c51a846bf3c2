/*
 * Cancels and resets download items and their files, and provides helpers that parse version
 * strings, copy a file with status codes and download a text string. UpdateItemState cancels an
 * item through CleanUpItem without resetting progress, then decides the final state of the parent
 * and its sub-items. CleanUpItem removes download and conversion tasks and deletes partial output
 * files, and by default calls RefreshItemProgress to put the item back into a Ready or Failed
 * state. The other three methods are independent of the item logic and report failure through null
 * or numeric codes rather than exceptions.
 */
using System;
using System.IO;

namespace FreeAllDownload
{
    public partial class Main : AlnoZa.AppFx.DvsMain
    {
        /// <summary>
        /// Does nothing when the item has no DliItemInfo, so none of the later steps run for such
        /// an item.
        /// </summary>
        private void UpdateItemState(AlnoZa.Utils.DliItem e, bool isCheckedStates)
        {
            bool checkedSubItemsAreReady = false;

            if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Debug("SetItemState");
            }

            AlnoZa.Utils.DliItemInfo mainItem;
            if (!DownloadHelpers.DownloadUtilities.TryGetItemInfo(e, out mainItem))
            {
                return;
            }

            // Passing false skips RefreshItemProgress, which would set Ready or Failed states only
            // for them to be overwritten below.
            CleanUpItem(e, false);

            // Completed and Failed sub-items keep their state; every other sub-item is cancelled
            // and marked individually.
            if (e.IsMultiItem && (mainItem.SubItems != null) && (mainItem.SubItems.Count > 0))
            {
                foreach (AlnoZa.Utils.DliItem v in mainItem.SubItems)
                {
                    if (v.State == AlnoZa.Utils.DliItem.ItemState.Completed)
                    {
                        checkedSubItemsAreReady = true;
                        continue;
                    }

                    if (v.State == AlnoZa.Utils.DliItem.ItemState.Failed)
                    {
                        continue;
                    }

                    v.State = AlnoZa.Utils.DliItem.ItemState.Cancelled;
                    MarkDownloaded(v);
                }

                // The parent counts as Completed if at least one sub-item completed. For example,
                // sub-items Completed and Downloading end as Completed and Cancelled, with the
                // parent Completed.
                e.State = (checkedSubItemsAreReady ? AlnoZa.Utils.DliItem.ItemState.Completed : AlnoZa.Utils.DliItem.ItemState.Cancelled);
            }
            else
            {
                e.State = AlnoZa.Utils.DliItem.ItemState.Cancelled;
            }

            // The parent is marked only after all sub-items, so its final state is the one
            // recorded.
            MarkDownloaded(e);
            AddDownloadItem(e);
            downloadList.Refresh(true);
        }

        /// <summary>
        /// Expects e.UserData to hold a DliItemInfo, since it casts without the TryGetItemInfo
        /// check the other methods use.
        /// </summary>
        private void CleanUpItem(AlnoZa.Utils.DliItem e, bool doCleanFileStorage = true)
        {
            if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Debug("RemoveTaskOne");
            }

            CreateDownloadHelper().RemoveTask(e, false);

            if (e.IsMultiItem)
            {
                // Only checked sub-items are visited. Delete errors are swallowed, so a missing or
                // locked file does not stop the loop.
                foreach (AlnoZa.Utils.DliItem o in (e.UserData as AlnoZa.Utils.DliItemInfo).CheckedSubItems)
                {
                    if (o.State == AlnoZa.Utils.DliItem.ItemState.Converting)
                    {
                        CreateConverter().removeTask(o.UserData);
                    }

                    if (DownloadHelpers.DownloadUtilities.IsActiveState(o))
                    {
                        try { File.Delete((o.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterDownloading); }
                        catch { }

                        try { File.Delete((o.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterConversion); }
                        catch { }
                    }
                }

                // Remove output folder
                DownloadHelpers.DownloadUtilities.DeleteOutputFiles((e.UserData as AlnoZa.Utils.DliItemInfo).OutputFolder, false);
            }
            else
            {
                // A single item has its conversion task removed and both output files deleted
                // whatever its state.
                CreateConverter().removeTask(e.UserData);

                try { File.Delete((e.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterDownloading); }
                catch { }

                try { File.Delete((e.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterConversion); }
                catch { }
            }

            // A zero id makes RefreshItemProgress reset the whole item rather than one sub-item.
            if (doCleanFileStorage)
            {
                RefreshItemProgress(e, 0UL);
            }
        }

        /// <summary>
        /// A nonzero second argument is treated as a sub-item id and resets only that sub-item.
        /// Zero resets the item itself.
        /// </summary>
        private void RefreshItemProgress(AlnoZa.Utils.DliItem e, ulong fileSizeNotAssigned)
        {
            if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Debug("ResetAll");
            }

            AlnoZa.Utils.DliItemInfo dii = null;
            if (!DownloadHelpers.DownloadUtilities.TryGetItemInfo(e, out dii))
            {
                return;
            }

            if (!e.IsMultiItem)
            {
                // A single item becomes Ready only when ItemsReadyToDownload is set, otherwise
                // Failed, with progress cleared in both cases.
                e.State = (dii.ItemsReadyToDownload ? AlnoZa.Utils.DliItem.ItemState.Ready : AlnoZa.Utils.DliItem.ItemState.Failed);
                e.Progress = 0.0f;
                return;
            }

            if (fileSizeNotAssigned > 0)
            {
                AlnoZa.Utils.DliItem firstDliItem;
                // If no sub-item matches the id, nothing changes, and the method still returns
                // without touching the parent.
                if (DownloadHelpers.DownloadUtilities.TryFindItemById(fileSizeNotAssigned, dii.SubItems, out firstDliItem))
                {
                    firstDliItem.State = AlnoZa.Utils.DliItem.ItemState.Ready;
                    firstDliItem.Progress = 0.0f;
                }

                return;
            }

            // The parent becomes Ready only when it has at least one video.
            if (e.VideoCount > 0)
            {
                e.State = AlnoZa.Utils.DliItem.ItemState.Ready;
                e.Progress = 0.0f;
            }
            else
            {
                e.State = AlnoZa.Utils.DliItem.ItemState.Failed;
                e.Progress = 0.0f;
            }

            foreach (AlnoZa.Utils.DliItem v in dii.CheckedSubItems)
            {
                // Checked sub-items that are active or have Kind 0 are reset to Ready with zero
                // progress. Others keep their state and progress.
                if (DownloadHelpers.DownloadUtilities.IsActiveState(v) || (v.Kind == 0))
                {
                    v.State = AlnoZa.Utils.DliItem.ItemState.Ready;
                    v.Progress = 0.0f;
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty string. Otherwise it tries the text as given, then with
        /// commas replaced by dots, so "1,2,3,4" parses as 1.2.3.4. If both attempts fail, it logs
        /// the error and returns null.
        /// </summary>
        private System.Version ParseVersion(string versionString)
        {
            System.Version ret = default;

            if (string.IsNullOrEmpty(versionString))
            {
                return null;
            }

            try { ret = new System.Version(versionString); }
            catch
            {
                try { ret = new System.Version(versionString.Replace(',', '.')); }
                catch (System.Exception a)
                {
                    AlnoZa.AppFx.DvsMain.Log.Error("test_Version: Error parsing version, e == " + a.ToString() + ", versionString: " + versionString + " ==");
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns 0 on success, 1 when the source is missing, 2 when access is denied and 3 for
        /// any other error.
        /// </summary>
        private int CopyFileWithElevation(string sourceFile, string outputFile, bool doDisplayError = true)
        {
            System.Windows.Forms.MethodInvoker updatePromptDelegateUnauthorizedAccessException = null;

            AlnoZa.AppFx.DvsMain.Log.Debug("DownloadUpdate 01");

            if (!File.Exists(sourceFile))
            {
                return 1;
            }

            try
            {
                // An existing target is deleted first because File.Copy without the overwrite flag
                // throws when the target exists.
                if (File.Exists(outputFile))
                {
                    File.Delete(outputFile);
                }

                File.Copy(sourceFile, outputFile);
            }
            catch (System.UnauthorizedAccessException unauthorizedAccessException)
            {
                if (doDisplayError)
                {
                    if (updatePromptDelegateUnauthorizedAccessException == null)
                    {
                        updatePromptDelegateUnauthorizedAccessException = new System.Windows.Forms.MethodInvoker(ResetStartupTexts);
                    }
                    // Invoke runs ResetStartupTexts on the form's UI thread.
                    Invoke(updatePromptDelegateUnauthorizedAccessException);
                }
                AlnoZa.AppFx.DvsMain.Log.Error("DownloadUpdate: Download update file failed, wc.DownloadFile e2 == " + unauthorizedAccessException.ToString());
                return 2;
            }
            catch (System.Exception exception)
            {
                AlnoZa.AppFx.DvsMain.Log.Error("DownloadUpdate: Download update file failed, wc.DownloadFile e1 == " + exception.ToString());
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// Returns the downloaded text, or null on any exception. A proxy is applied only when
        /// GetWebProxy returns one.
        /// </summary>
        private string FetchUpdateInfo()
        {
            string data = null;
            try
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    System.Net.WebProxy webProxy = GetWebProxy();
                    if (webProxy != null)
                    {
                        SetWebClientProxy(client, webProxy);
                    }
                    data = client.DownloadString(AlnoZa.Utils.DvsUrls.UpdateDirectoryUrl + "freealldownload");
                }
            }
            catch (System.Exception exception)
            {
                // Logging is skipped when Log is null, so the failure still yields null without a
                // second exception.
                if (AlnoZa.AppFx.DvsMain.Log != null)
                {
                    AlnoZa.AppFx.DvsMain.Log.Error("GetUpdateInfo: Get update info failed, e == " + exception.ToString());
                }

                data = null;
            }

            return data;
        }
    }
}
