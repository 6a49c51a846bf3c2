/*
 * Turns pasted text into URL lists, builds placeholder download items and completes them when
 * playlist parsing reports back. ParseUrls hands the text to a native helper through a fixed-size
 * buffer, then trims and reorders the result for YouTube playlist pages. CreateItem gives each URL
 * an item in the Opening state with an empty DliItemInfo; ProcessUrlEntry later finds that item by
 * request id, copies metadata from the parser's result, and either turns it into a ready playlist
 * or marks it Failed. The confirmation dialogs store both the answer and the "don't ask again"
 * choice in provider settings.
 */
namespace FreeAllDownload
{
    using AlnoZa.AppFx;
    using AlnoZa.AppFxApi;
    using AlnoZa.Controls;
    using AlnoZa.DialogForms;
    using AlnoZa.Presets;
    using AlnoZa.Resources;
    using AlnoZa.Utils;
    using AlnoZa.VideoUtils;
    using AlnoZa.YouTubeResources;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using AlnoZa.SubscriptionMgr2;
    using AlnoZa.TroubleShooter;

    public partial class Main : DvsMain
    {
        /// <summary>
        /// Returns null for null or empty text; otherwise returns a list that may be empty when the
        /// helper finds nothing.
        /// </summary>
        private IList<string> ParseUrls(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetVideoUrlsFromText: " + text);
            }

            var SEPARATOR_VIDEO_SITE = "www.youtube.com";
            var separatorPlaylist = SEPARATOR_VIDEO_SITE + "/playlist"; // " ... www.youtube.com/playlist..."
            var separatorPlaylistEnd = separatorPlaylist + "?"; // " ... www.youtube.com/playlist?"
            int requiredEndLength = 3;

            int posPlaylist = text.IndexOf(separatorPlaylistEnd);
            if (posPlaylist != -1
                && ((text.Length - separatorPlaylistEnd.Length - posPlaylist) <= requiredEndLength)
            )
            {
                text = (string)DownloadHelpers.DownloadUtilities.SecondaryLabel;
            }

            string content = "";
            // CONTENT_SIZE is both the buffer's starting capacity and the limit passed to the
            // helper, so longer output has to fit within 28000 characters; the wait cursor is
            // shown only while the helper runs.
            uint CONTENT_SIZE = 28000;
            this.Cursor = Cursors.WaitCursor;
            StringBuilder sb = new StringBuilder((int)CONTENT_SIZE);
            dlhpr.parseUrlsFromText(text, sb, CONTENT_SIZE);
            content = sb.ToString();
            // Clearing length and capacity lets the large buffer go once its text has been copied
            // out.
            sb.Length = 0;
            sb.Capacity = 0;
            this.Cursor = Cursors.Default;

            List<string> replacements = new List<string>();
            if (!string.IsNullOrEmpty(content))
            {
                // The helper's output is one string joined by this table separator;
                // RemoveEmptyEntries drops blanks made by doubled or trailing separators.
                var SEPARATOR = StringTable.Get(11890);

                replacements = new List<string>() { SEPARATOR };
                replacements = new List<string>(
                    content.Split(replacements.ToArray(), StringSplitOptions.RemoveEmptyEntries)
                );
            }

            Log.Debug("GetVideoUrlsFromText text.Length=" + text.Length);
            int posSiteStartIndex = text.IndexOf(separatorPlaylist);
            if (posSiteStartIndex >= 0
                && ((text.Length <= (posSiteStartIndex + separatorPlaylist.Length + 3) /*'?' or '...' appended*/))
                && (replacements.Count > 10)
            )
            {
                replacements.RemoveRange(10, replacements.Count - 10);
            }
            // With ParseDMPlaylists off, a playlist page yields only its first URL.
            if (posSiteStartIndex >= 0
                && !GetProvider().getBool(PropertyNames.ParseDMPlaylists.ToString())
                && (replacements.Count > 1)
            )
            {
                replacements.RemoveRange(1, replacements.Count - 1);
            }
            // For playlist pages the remaining URLs are returned in reverse order.
            if (posSiteStartIndex >= 0 && replacements.Count > 1)
            {
                replacements.Reverse();
            }
            return replacements;
        }
        /// <summary>
        /// The item starts in the Opening state, and its UserData always holds a DliItemInfo, which
        /// ProcessUrlEntry casts back.
        /// </summary>
        private DliItem CreateItem(string url)
        {
            DliItem dli = new DliItem(url);
            if (Log.IsDebugEnabled)
                Log.Debug("DliItem created, step 1");
            dli.State = DliItem.ItemState.Opening;

            DliItemInfo ii = new DliItemInfo();
            dli.UserData = ii;

            return dli;
        }

        /// <summary>
        /// Called before each dialog so the message box appears over a visible, active main window.
        /// </summary>
        private void RestoreIfMinimized()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            Activate();
        }

        /// <summary>
        /// The reply is written to PasteVideoAsPlaylist and then read back from the provider, so
        /// the return value is whatever the provider holds for that key. Ticking the box sets
        /// AskToPastePlaylist to false.
        /// </summary>
        private bool ConfirmPasteAsPlaylist(string url)
        {
            CheckedMessageBox cmb = new CheckedMessageBox(this);
            bool bChecked = false;
            RestoreIfMinimized();
            System.Windows.Forms.DialogResult res = cmb.Show(GetMessageCaption(), (string)GetVideoMaybePartOfPlaylistText(), (string)GetDontAskAgainText2(), ref bChecked);
            GetProvider().set(PropertyNames.PasteVideoAsPlaylist.ToString(), (res == DialogResult.Yes)); // save reply
            GetProvider().set(PropertyNames.AskToPastePlaylist.ToString(), !bChecked); // disable question?
            return GetProvider().getBool(PropertyNames.PasteVideoAsPlaylist.ToString());
        }

        /// <summary>
        /// Does nothing once AskToPasteAddedUrls is false. The message uses template 12048 when
        /// duplicated sites are given and 12010 otherwise; only the answer is saved, in
        /// PasteAddedUrls.
        /// </summary>
        private void ConfirmPasteUrls(string key, string userDuplicatedSites/*can empty*/)
        {
            if (!GetProvider().getBool(PropertyNames.AskToPasteAddedUrls.ToString()))
                return;

            CheckedMessageBox cmb = new CheckedMessageBox(this);
            bool bChecked = false;
            string afterPasteText = "";

            if (!string.IsNullOrEmpty(userDuplicatedSites))
                afterPasteText = string.Format(StringTable.Get(12048), Environment.NewLine, userDuplicatedSites, key, GetVideoAlreadyInListText(), GetReDownloadUrlText());
            else
                afterPasteText = string.Format(StringTable.Get(12010), Environment.NewLine, key, GetVideoAlreadyInListText(), GetReDownloadUrlText());

            RestoreIfMinimized();
            System.Windows.Forms.DialogResult res = cmb.Show(GetMessageCaption(), afterPasteText, (string)GetDontAskAgainText2(), ref bChecked);
            GetProvider().set(PropertyNames.PasteAddedUrls.ToString(), (res == DialogResult.Yes)); // save reply
            GetProvider().set(PropertyNames.AskToPasteAddedUrls.ToString(), !bChecked); // disable question?
        }

        /// <summary>
        /// Completion callback for a parse request: resultUrls carries metadata lines, enteredUrls
        /// carries the playlist's URLs, and both use the same table separator.
        /// </summary>
        private void ProcessUrlEntry
            (uint requestId, int dwl_res, string resultUrls, string enteredUrls)
        {
            // Invoke is synchronous, so a call from a worker thread re-enters this method on the
            // UI thread with the same arguments and returns after it finishes.
            if (InvokeRequired)
            {
                PlaylistParser.OnCompletedEventHandler handler = new PlaylistParser.OnCompletedEventHandler(ProcessUrlEntry);
                Invoke(handler, new object[] { requestId, dwl_res, resultUrls, enteredUrls });
                return;
            }

            var separators = new List<string>();
            separators.Add(StringTable.Get(11662));

            var urlsList = new List<string>();
            if (!string.IsNullOrEmpty(resultUrls))
                urlsList = new List<string>(resultUrls.Split(separators.ToArray(), StringSplitOptions.RemoveEmptyEntries));

            string title = null;
            string user = null;
            string thumbnail = null;
            var playlistUrls = new List<string>();

            DliItem dli;
            // If the item was removed before the parser finished, its result is dropped.
            TryFindItemByIdInList(requestId, out dli);
            if (dli == null)
                return;

            DliItemInfo ii = dli.UserData as DliItemInfo;

            // For subtype 1, an empty entry list means the item is removed and its original URL is
            // loaded again as a plain list; nothing more is done with the removed item.
            if (string.IsNullOrEmpty(enteredUrls) && ii.OriginalUrlSubtype == 1)
            {
                RemoveItem(dli, false);
                LoadUrlList(ii.OriginalUrl, false, true, true, false, false);
                return;
            }

            // Metadata lines come first and all start with '$'; the loop stops at the first line
            // without '$'. Entries are never empty thanks to RemoveEmptyEntries, so index 0
            // exists. Each value is the text one character past the found separator, and a later
            // line of the same kind overwrites an earlier one.
            for (int i = 0; i < urlsList.Count; i++)
            {
                if (urlsList[i][0] != '$')
                    break;

                int pos;
                if (urlsList[i].StartsWith(StringTable.Get(11668)))
                {
                    pos = urlsList[i].IndexOf(StringTable.Get(11684));
                    if (pos != -1)
                        title = urlsList[i].Substring(pos + 1);
                }
                else if (urlsList[i].StartsWith(StringTable.Get(11690)))
                {
                    pos = urlsList[i].IndexOf(StringTable.Get(11704));
                    if (pos != -1)
                        user = urlsList[i].Substring(pos + 1);
                }
                else if (urlsList[i].StartsWith(StringTable.Get(11710)))
                {
                    pos = urlsList[i].IndexOf(StringTable.Get(11726));
                    if (pos != -1)
                        thumbnail = urlsList[i].Substring(pos + 1);
                    // A thumbnail with the 11732 prefix gets the 11740 prefix placed in front of
                    // it; a line without the value separator leaves it null.
                    if (thumbnail != null && thumbnail.StartsWith(StringTable.Get(11732)))
                        thumbnail = StringTable.Get(11740) + thumbnail;
                }
            }

            // The title is kept when none was parsed, but ThumbnailUrl and User are always
            // overwritten, even with null.
            if (!string.IsNullOrEmpty(title))
                dli.Title = title;
            dli.ThumbnailUrl = thumbnail;
            dli.User = user;

            // WaitOne(0) checks the exit event without blocking; on shutdown the item is left as
            // it is and its resource is not released.
            if (appExitRequestedEvent.WaitOne(0))
                return;

            ReleaseResource(dli);

            if (!string.IsNullOrEmpty(enteredUrls))
                playlistUrls = new List<string>(enteredUrls.Split(separators.ToArray(), StringSplitOptions.RemoveEmptyEntries));

            // Any URLs in enteredUrls make the item a playlist; with none it becomes Failed, using
            // dwl_res as the error.
            if (playlistUrls.Count > 0)
            {
                dli.Kind = DliItem.ItemKind.Playlist;
                // Unlike the earlier check, this assigns title even when it is null or empty.
                dli.Title = title;
                dli.User = user;
                ii.InfoDetectedSuccessfully = true;
                dli.SelectedFormat = string.Format(StringTable.Get(11776), GetPlaylistText(), playlistUrls.Count, Environment.NewLine);
                AddPlaylistItems(dli, playlistUrls, dli.Thumbnail);
                dli.State = DliItem.ItemState.Ready;
                UpdateStartButton();
                UpdateEmptyState();
                getBannerParamsAndShowBannerInThread(3000);

                // Downloading starts right away when the AutoDownload setting is on, when URLs
                // came from the command line (inline or from a file) with auto-download requested,
                // or when bannerShown is set.
                if (GetProvider().getBool(PropertyNames.AutoDownload.ToString())
                    || ((!string.IsNullOrEmpty(CommandLineHelper.Urls) || !string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath))
                        && CommandLineHelper.AutoDownload)
                    || bannerShown)
                {
                    AssignFileNameIndex(dli);
                    ProcessDownloads(dli);
                }

                if (!(appExtender is DummyExtender))
                    appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateTotalSizeMb(), null, null);
            }
            else
            {
                // The component code is mapped to an internal error. A message that is already set
                // is kept; otherwise the error's description is used, or the generic
                // downloading-error text if there is none.
                dli.State = DliItem.ItemState.Failed;
                ii.LastError = VssErrCodes.ComponentErrorToInternalError((uint)dwl_res);
                if (string.IsNullOrEmpty(ii.LastErrorMessage))
                {
                    string errorMessage = GetErrorDescription(ii.LastError);
                    if (string.IsNullOrEmpty(errorMessage))
                        errorMessage = (string)GetDownloadingErrorText();
                    ii.LastErrorMessage = errorMessage;
                }
                ForwardNativeCall(dli, ii.LastError, GetDownloadingErrorText());

                // With RemoveUrlAfterProcessing, the test log records whether removing the failed
                // item succeeded; otherwise the entry is always written as successful.
                if (GetProvider().get<int>(PropertyNames.EnableTestLogs.ToString(), 0) == 1)
                {
                    TestResult tr = TestResult.DetectionFailed;
                    if (CommandLineHelper.RemoveUrlAfterProcessing)
                    {
                        try
                        {
                            var tempList = new List<DliItem>() { dli };
                            RemoveItems(tempList);
                            WriteTestLog(dli, tr, true);
                        }
                        catch (Exception)
                        {
                            WriteTestLog(dli, tr, false);
                        }
                    }
                    else
                    {
                        WriteTestLog(dli, tr, true);
                    }
                }

                // A failed item may be the last one outstanding, so post-download work is started
                // here as well.
                if (AreAllItemsFinished())
                    ContinuePostDownload();
            }

            // Statistics are skipped when the manager is not ready or the item is still in
            // pendingItems2; otherwise exactly one of the two reports is sent.
            if (!IsStatManagerReady())
                return;
            if (pendingItems2.Contains(dli))
                return;
            // With the extended statistics method (ExtendedStatistics), the original URL is reported along
            // with the URL type.
            if (ExtendedStatistics)
            {
                reportItemAdded(ii.UrlType, ii.OriginalUrl);
                return;
            }
            ReportMediaItemAdded(ii.UrlType);
        }

        /// <summary>
        /// The timer is stopped first, so each tick happens at most once per start; the URL to load
        /// travels in the timer's Tag.
        /// </summary>
        private void OnPollTimerTick(object sender, EventArgs e)
        {
            (sender as System.Windows.Forms.Timer).Stop();
            pleaseWaitForm.CloseForm();
            string url = pollTimer.Tag as string;
            if(string.IsNullOrEmpty(url))
                return;
            LoadUrlList(url, true, false, false, false, false);
        }
    }
}
