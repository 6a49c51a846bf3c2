/*
 * Runs the follow-up work once downloads end, handles per-item download errors and shows or closes
 * the modal wait form. ContinuePostDownload hops onto the UI thread, may start queued conversions,
 * and only when every item has finished does it export playlists, play the finish sound, fire the
 * all-complete action and possibly retry failed items. HandleItemError reacts to an item's error
 * code: it may enable cookies and reload the URL, or prompt the user and start a polling timer.
 * ShowWaitForm and FinishWaitForSomeActions are paired: the form is shown while some action runs,
 * and closing it may re-queue failed items after a proxy change.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.SlibPinv;
using MsgForm = AlnoZa.DialogForms.DvsMsgForm;
using FileHelper = TagAdapter.FileHelper;

using System.Collections;
using System.Runtime.CompilerServices;
using AlnoZa.Presets;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region ***** Post download

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ContinuePostDownload()
        {
            // All the UI and list access below must run on the form's thread; Invoke re-enters
            // this same method there synchronously, and the worker-thread call then returns
            // without doing anything itself.
            if (InvokeRequired)
            {
                VoidDelegate callback = new VoidDelegate(ContinuePostDownload);
                Invoke(callback);
                return;
            }

            if (DvsMain.Log.IsDebugEnabled)
                DvsMain.Log.Debug(StringTable.Get(6462));
            DvsMain.Log.Debug(StringTable.Get(6500) + iTunesHelper.IsITtunesInstalled.ToString());
            DvsMain.Log.Debug(StringTable.Get(6542) + GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()));

            // Queued conversions start as soon as downloading is finished and
            // conversion-after-download is on, before the all-items check, so they are not held up
            // by items that are still active.
            if (CreateDownloadHelper().IsFinished && IsProgramSupported()
                && GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString())
                && CreateConverter().isQueuedTasks())
            {
                CreateConverter().start();
            }

            if (!AreAllItemsFinished())
                return;

            // The playlist and finished-items steps run only once every item has finished; while
            // any item is still active the method returns early so a partial batch never triggers
            // them. The M3U export runs before the iTunes step, which records every finished item
            // in finishedItems, and ExportPlaylist skips those (the M3U would come out empty).
            if (actionsPending && GetProvider().getBool(Defs.PN.CreateM3UPlaylist.ToString()))
                ExportPlaylist();
            // After the iTunes step, finishedItems is rebuilt from scratch so it holds exactly the
            // items whose state is Completed, Cancelled or Failed at this moment.
            if (iTunesHelper.IsITtunesInstalled && GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()))
            {
                AddItemToItunesPlaylist();
                ClearDliList(finishedItems);
                foreach (DliItem item in downloadList.Items)
                {
                    if (item.State == DliItem.ItemState.Completed
                        || item.State == DliItem.ItemState.Cancelled
                        || item.State == DliItem.ItemState.Failed)
                    {
                        finishedItems.Add(item);
                    }
                }
            }

            // actionsPending gates the one-time completion work (sound, form, action, sleep and
            // shutdown handling), so a later call after all items are already finished does not
            // repeat it.
            if (actionsPending)
            {
                PlayFinishSound(Functions.FinishSound.Success);
                if (GetProvider().getBool(PropertyNames.NonVisualAccessSupport.ToString()))
                    ShowDownloadCompleteForm();
                appExtender.DoAction(Defs.ACT.OnAllItemsComplete, this, GetCompletedFilePaths(), GetSelectedPreset(), null);

                string outputFolder = appExtender.Get(Defs.PN.OutputFolder) as string;
                // The override folder is applied only if it is non-empty and exists on disk; all
                // three output fields of every item are then set to that folder path.
                if (!string.IsNullOrEmpty(outputFolder) && Directory.Exists(outputFolder))
                {
                    foreach (DliItem item in downloadList.Items)
                    {
                        DliItemInfo info = item.UserData as DliItemInfo;
                        info.OutputFolder = outputFolder;
                        info.OutputFileNameAfterConversion = outputFolder;
                        info.OutputFileNameAfterDownloading = outputFolder;
                    }
                }

                int sleepState = SysUtils.ActivateSystemSleep();
                DvsMain.Log.Debug(StringTable.Get(6622) + sleepState);
                ShowShutdownWarning();
                UpdateButtons();
            }
            // Cleared whether or not the block above ran, so the completion work happens once per
            // batch.
            actionsPending = false;

            bool anyCompleted = false;
            foreach (DliItem item in downloadList.Items)
            {
                if (item.State == DliItem.ItemState.Completed)
                    anyCompleted = true;
            }
            // The banner is shown if at least one item completed; a batch where every item failed
            // or was cancelled shows none.
            if (anyCompleted)
                getBannerParamsAndShowBannerInThread(100);

            if (GetProvider().getBool(PropertyNames.AutoRedownloadFailedVideos.ToString()))
            {
                // Post-decrement compares the old value: starting from 3, retries run at 3, 2 and
                // 1; at 0 the test fails, the counter drops to -1 and is reset to 3, so three
                // retry rounds are followed by one round without a retry.
                if (failCount-- > 0)
                    RetryFailedDownloads(true);
                else
                    failCount = 3;
            }

            if (CommandLineHelper.Exit)
                ExitApplication();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowDownloadCompleteForm()
        {
            DownloadCompleteForm form = new DownloadCompleteForm(this);
            form.ShowModal(getOutputFolder());
        }

        #endregion

        #region ***** Item errors

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleItemError(ulong id, DliItem item)
        {
            DliItemInfo info;
            // Every error-specific branch needs the item's info; if it can't be found, the item is
            // simply marked failed at the end.
            if (DownloadUtilities.TryGetItemInfo(item, out info))
            {
                info.InfoDetectedSuccessfully = false;
                // The cookie setting is read from the shared registry key, with 1 (on) as the
                // default when the value is missing.
                bool useCookies = Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), 1) != 0;

                if (info.LastError == 3000u || info.LastError == 1001u)
                {
                    // For these codes the user is asked first; if they agree, the item is replaced
                    // by a fresh load of the same URL, and the method returns before the item is
                    // ever marked failed.
                    if (!useCookies)
                    {
                        DialogResult result = MessageBox.Show(this,
                            ((string)GetUseCookiesText()).Replace(StringTable.Get(6686), StringTable.Get(6694)),
                            GetMessageCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                        if (result == DialogResult.Yes)
                        {
                            SetUseCookies(true);
                            Thread.Sleep(1500);
                            LoadUrlList(item.Url, true, false, false, false, false);
                            RemoveItemById(id);
                            return;
                        }
                    }
                }
                else if (info.LastError == 3001u)
                {
                    // Unlike the branch above, cookies are turned on without asking. The browser
                    // prompt is used only when cookies are already on.
                    if (!useCookies)
                    {
                        SetUseCookies(true);
                        Thread.Sleep(1500);
                        LoadUrlList(item.Url, true, false, false, false, false);
                        RemoveItemById(id);
                        return;
                    }
                    // CaptchaDlgIsShown limits the prompt to once per item. When accepted, the
                    // poll timer carries the URL in its tag, the item is removed and the wait form
                    // is shown; execution then continues to the failure handling below.
                    if (!item.CaptchaDlgIsShown)
                    {
                        item.CaptchaDlgIsShown = true;
                        if (ShowBrowserPrompt())
                        {
                            SetTimerTag(pollTimer, item.Url);
                            pollTimer.Start();
                            RemoveItemById(id);
                            ShowWaitForm();
                        }
                    }
                }
                else if (info.LastError == 103007u)
                {
                    ShowConnectionError(103007u, item.Url);
                }

                string message = GetErrorDescription(info.LastError);
                if (string.IsNullOrEmpty(message))
                    message = (string)GetDownloadingErrorText();

                // A matching multi-item is removed and its URL reloaded, with cookies switched on
                // first if needed, and the method returns without marking it failed.
                if (item.IsMultiItem && StringContains(item.Url, StringTable.Get(6700)) && (int)info.UrlType != -5)
                {
                    if (!useCookies)
                    {
                        SetUseCookies(true);
                        Thread.Sleep(1500);
                    }
                    // The URL is copied first because RemoveItem takes the item out of the list
                    // before the reload.
                    string url = item.Url;
                    RemoveItem(item, false);
                    LoadUrlList(url, false, true, false, false, false);
                    return;
                }
                info.LastErrorMessage = message;
            }

            // Order here: mark as downloaded, forward the error code with the generic text, then
            // set Failed.
            MarkDownloaded(item);
            if (info != null)
                ForwardNativeCall(item, info.LastError, GetDownloadingErrorText());
            item.State = DliItem.ItemState.Failed;
        }

        #endregion

        #region ***** Wait form

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void StartWaitForSomeActions()
        {
            ShowWaitForm();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void FinishWaitForSomeActions()
        {
            if (pleaseWaitForm != null)
                pleaseWaitForm.CloseForm();

            // URLs and items are gathered in a first pass and removed afterwards, so the list is
            // not changed while it is being enumerated.
            IList<string> urls = new List<string>();
            List<DliItem> failedItems = new List<DliItem>();
            if (m_bProxyIsChanged)
            {
                foreach (DliItem item in downloadList.Items)
                {
                    if (item.State == DliItem.ItemState.Failed)
                    {
                        urls.Add(item.Url);
                        failedItems.Add(item);
                    }
                }
                RemoveItems(failedItems);

                foreach (string url in urls)
                    LoadUrlList(url, false, false, true, false, false);
                m_bProxyIsChanged = false;
            }
            UpdateEmptyState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowWaitForm()
        {
            DvsMain.Log.Debug(StringTable.Get(6718));
            // The form is created lazily and reused; if it is already visible, returning here
            // avoids opening a second modal loop.
            if (pleaseWaitForm == null)
                pleaseWaitForm = new PleaseWaitForm(this);
            if (pleaseWaitForm.Visible)
                return;

            contentPanel.Visible = false;
            startupControl.Visible = false;
            // Centres the form vertically over the download list in screen coordinates, adding the
            // frame height (Height minus ClientSize.Height). Example: Top 100, list Top 50, frame
            // 30, list height 400, form height 100 gives 100+50+30+150 = 330.
            int top = Top + downloadList.Top + (Height - ClientSize.Height) + (downloadList.Height - pleaseWaitForm.Height) / 2;
            int left = Left + (downloadList.Width - pleaseWaitForm.Width) / 2;
            pleaseWaitForm.ShowModal(30000, new Point(left, top));
        }

        #endregion
    }
}
