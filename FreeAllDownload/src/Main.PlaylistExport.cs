/*
 * Reacts to download items changing state: once every item in downloadList is Completed, Cancelled
 * or Failed, it can pass the new completed .m4a, .mp3 and .mp4 files to a background thread that
 * builds a playlist through VideoFunctions.CreateITunesPlaylist, and it warns once about files in
 * other formats. finishedItems is the shared state: it holds items from earlier finished rounds,
 * and both the M3U export and the file collection skip them. OnItemStateChanged refills
 * finishedItems only after the playlist step, so each round hands over only the items finished
 * since the last round. ExportPlaylist writes an M3U of completed files to the output folder, and
 * ShowShutdownWarning can stop downloads, shut down and exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Event handlers

        /// <summary>
        /// Handles a change for the item whose id is e. It returns early when that id is not in the
        /// list, so nothing else is updated or collected for it.
        /// </summary>
        private void OnItemStateChanged(ulong e)
        {
            DvsMain.Log.Debug("Item state changed");
            m_bShowOfferScreen = true;
            if (Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug("Main::OnItemStateChanged: " + e);
            }

            DliItem changedItem;
            if (!TryFindItemByIdInList(e, out changedItem))
                return;

            UpdateItemView(changedItem);
            DvsMain.Log.Debug("iTunes installed: " + iTunesHelper.IsITtunesInstalled);
            DvsMain.Log.Debug("Create iTunes playlist: " + GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()));

            // Computed once and reused for both the playlist decision and the finishedItems
            // rebuild, so the two steps always agree within one event.
            bool isAllItemsCompleted = AreAllItemsFinished();
            DvsMain.Log.Debug("AllFileDownloaderCompleted: " + isAllItemsCompleted);

            if (iTunesHelper.IsITtunesInstalled
                && GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString())
                && isAllItemsCompleted)
            {
                // Runs before finishedItems is refilled below, so the collection still skips only
                // the items of earlier rounds and picks up the ones that just finished.
                AddItemToItunesPlaylist();
            }

            if (!isAllItemsCompleted)
                return;

            // Rebuilt from scratch instead of appended to, so an item is never stored twice. After
            // this step every item in the list is recorded, and the next round starts empty apart
            // from items added later.
            finishedItems.Clear();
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

        /// <summary>
        /// Create playlist M3U
        /// </summary>
        private void ExportPlaylist()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Create m3u playlist");
            }
            // A fresh M3U each call, so tracks from a previous export are not carried over.
            m3uPlaylist = new M3U();
            foreach (DliItem item in downloadList.Items)
            {
                if (finishedItems.Contains(item))
                {
                    continue;
                }
                if (item.State == DliItem.ItemState.Completed)
                {
                    DliItemInfo dliItemInfo = item.UserData as DliItemInfo;
                    if(!item.IsMultiItem)
                    {
                        AddItemToPlaylist(item);
                    }
                    else
                    {
                        // Multi items contribute only their checked sub-items, and
                        // AddItemToPlaylist checks each sub-item's own state again.
                        foreach (DliItem o in dliItemInfo.CheckedSubItems)
                        {
                            AddItemToPlaylist(o);
                        }
                    }
                }
            }
            // Only the folder is passed; the file name inside it is left to M3U.Save.
            m3uPlaylist.Save(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
        }

        /// <summary>
        /// Add item to m3u playlist
        /// </summary>
        /// <param name="item">item</param>
        private void AddItemToPlaylist(DliItem item)
        {
            if (item != null && item.State == DliItem.ItemState.Completed)
            {
                DliItemInfo dliItemInfo = item.UserData as DliItemInfo;
                // The converted file when there is one (the download is deleted after conversion
                // unless originals are kept), as TryCollectFile picks it for iTunes.
                string outputFile = dliItemInfo != null && File.Exists(dliItemInfo.OutputFileNameAfterConversion) ? dliItemInfo.OutputFileNameAfterConversion : dliItemInfo?.OutputFileNameAfterDownloading;
                // A missing file on disk is skipped silently rather than added as a dead track.
                if (dliItemInfo != null && File.Exists(outputFile))
                {
                    // The title is the file name without its extension, e.g. "C:\out\song.mp3"
                    // gives "song". The duration is cast to int for the track entry.
                    m3uPlaylist.AddTrack(Path.GetFileNameWithoutExtension(outputFile), outputFile, (int) dliItemInfo.TotalDuration);
                }
            }
        }

        /// <summary>
        /// Create playlist in iTunes
        /// </summary>
        private void AddItemToItunesPlaylist()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Add item to the iTunes");
            }

            IList<string> fileNames = new List<string>();
            // Fills fileNames and also reports whether any finished file had an extension other
            // than .m4a, .mp3 or .mp4.
            bool unsupportedFileExists = CollectPlayableFiles(fileNames);

            Thread t = new Thread(CreateItunesPlaylistWorker);

            // Started before the message box below, so the playlist is built while the user reads
            // the warning. The list is not touched here after this point.
            t.Start(fileNames);

            if (!unsupportedFileExists
                || !GetProvider().getBool(PropertyNames.AskAboutItunesUnsupportedFiles.ToString()))
                return;

            RestoreIfMinimized();
            CheckedMessageBox messageBox = new CheckedMessageBox(this);
            bool dontShowAgain = false;
            // Literal backslash-n sequences in the text are turned into real line breaks before
            // display.
            messageBox.Show(GetMessageCaption(),
                ((string)GetUnsupportedFilesByiTunesText()).Replace("\\n", "\n"),
                (string)GetDontAskAgainText(),
                ref dontShowAgain,
                CheckedMessageBox.BtnsMode.SingleBtn);
            // Stored inverted: ticking the box stores false, which makes the check above return
            // early on every later call.
            GetProvider().set(PropertyNames.AskAboutItunesUnsupportedFiles.ToString(), !dontShowAgain);
        }

        /// <summary>
        /// For creating iTunes playlist
        /// </summary>
        /// <param name="e">list of files</param>
        private void CreateItunesPlaylistWorker(object e)
        {
            DvsMain.Log.Debug("Creating Itunes playlist started");
            // Everything runs inside try and any exception is only logged, because an unhandled
            // exception on a plain Thread would end the whole process.
            try
            {
                IList<string> fileNames = e as IList<string>;
                StringBuilder description = new StringBuilder("Created with Free Video Downloader");
                // The leading "\n" puts the date on its own line after the first sentence, and
                // AppendLine adds a line break at the end.
                description.AppendLine("\nCreation date: " + DateTime.Now.ToShortDateString());

                // An empty or wrong-typed argument skips the call and only logs start and finish.
                if (fileNames != null && fileNames.Count > 0)
                {
                    // ReSharper disable once InconsistentlySynchronizedField
                    lock (lastFilter)
                    {
                        // Locking on lastFilter makes these calls run one at a time when several
                        // rounds start worker threads close together.
                        VideoFunctions.CreateITunesPlaylist(fileNames, description.ToString());
                    }// lock
                }// if
            }// try
            catch(Exception ex)
            {
                DvsMain.Log.Debug("AddItunesPlaylist exception: " + ex.ToString());
            }
            DvsMain.Log.Debug("Creating Itunes playlist finished");
        }

        /// <summary>
        /// Get all of the mp3, m4a or mp4 in item playlist
        /// </summary>
        /// <param name="fileNames">list of file names</param>
        /// <returns>true, if unsupported file exist in playlist</returns>
        private bool CollectPlayableFiles(IList<string> fileNames)
        {
            bool unsupportedFileExists = false;

            foreach (DliItem item in downloadList.Items)
            {
                // Skips items from earlier rounds, items that are not Completed, and items whose
                // UrlType is 7601.
                if (finishedItems.Contains(item)
                    || item.State != DliItem.ItemState.Completed
                    || ((item.UserData as DliItemInfo).UrlType == 7601))
                    continue;

                DliItemInfo dliItemInfo = item.UserData as DliItemInfo;
                if (!item.IsMultiItem)
                {
                    // The flag only ever moves from false to true: one unsupported file anywhere
                    // keeps the result true, e.g. mp3, then avi, then m4a gives true.
                    unsupportedFileExists = TryCollectFile(item, fileNames) 
                        ? true 
                        : unsupportedFileExists;
                }
                else
                {
                    foreach (DliItem subItem in dliItemInfo.CheckedSubItems)
                    {
                        unsupportedFileExists = TryCollectFile(subItem, fileNames) 
                            ? true 
                            : unsupportedFileExists;
                    }
                }
            }

            return unsupportedFileExists;
        }

        /// <summary>
        /// Add item file name to file list
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="fileNames">list of file names</param>
        /// <returns>true, if unsupported file exist in playlist</returns>
        private bool TryCollectFile(DliItem item, IList<string> fileNames)
        {
            bool unsupportedFileExists = false;
            DliItemInfo dliItemInfo = item.UserData as DliItemInfo;

            // Prefers the converted file when it exists on disk and otherwise falls back to the
            // downloaded file, as AddItemToPlaylist does.
            string outputFile = File.Exists(dliItemInfo.OutputFileNameAfterConversion)
                ? dliItemInfo.OutputFileNameAfterConversion
                : dliItemInfo.OutputFileNameAfterDownloading;

            // Items that are not of kind File or not Completed are neither added nor counted as
            // unsupported.
            if (item.Kind == DliItem.ItemKind.File && item.State == DliItem.ItemState.Completed)
            {
                // The comparison ignores case, so ".MP3" or ".Mp4" is accepted. Any other
                // extension, or none, sets the flag.
                if (String.Compare(Path.GetExtension(outputFile), ".m4a", true) == 0
                    || String.Compare(Path.GetExtension(outputFile), ".mp3", true) == 0
                    || String.Compare(Path.GetExtension(outputFile), ".mp4", true) == 0)
                {
                    fileNames.Add(outputFile);
                }
                else
                {
                    unsupportedFileExists = true;
                }
            }// if
            return unsupportedFileExists;
        }

        /// <summary>
        /// Check all downloading is completed
        /// </summary>
        /// <returns>true, if completed.</returns>
        private bool AreAllItemsFinished()
        {
            bool isCompleted = true;
            // An empty list leaves isCompleted true. Using &= instead of breaking early keeps the
            // loop going, so every item's state is logged.
            foreach (DliItem e in downloadList.Items)
            {
                Log.Debug("URL: " + e.Url + " state: " + e.State);

                // e.g. Completed, Failed, then a state outside these three gives true & true &
                // false = false.
                isCompleted &= e.State == DliItem.ItemState.Cancelled ||
                                     e.State == DliItem.ItemState.Completed ||
                                     e.State == DliItem.ItemState.Failed;
            }
            return isCompleted;
        }

        /// <summary>
        /// Shutdown computer
        /// </summary>
        private void ShowShutdownWarning()
        {
            // The ShutDown setting must be on before anything else is checked.
            if (!GetProvider().getBool(Defs.PN.ShutDown.ToString()))
                return;
            // A real extender can veto the shutdown offer through its own ShutDown value (false;
            // an extender that gives no value does not). A missing extender or a DummyExtender
            // never does.
            if (appExtender != null
                && !(appExtender is DummyExtender)
                && appExtender.Get(Defs.PN.ShutDown) as bool? == false)
                return;

            ShutDownWarningForm shutDownWarningForm = new ShutDownWarningForm(this);
            // Any result other than OK leaves the application and the downloads running.
            DialogResult res = shutDownWarningForm.ShowModal();
            if (res == DialogResult.OK)
            {
                Log.Debug("ShutdownComputer!");
                // Downloads are stopped before the shutdown request and the exit, so none is still
                // active when the application closes.
                StopDownloads();
                Functions.Shutdown(false, true);
                ExitApplication();
            }
        }

        #endregion
    }
}
