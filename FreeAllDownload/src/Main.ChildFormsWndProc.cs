/*
 * Lazily builds the main window's child forms (options, tags, history, dialog) and a media tag
 * writer, and handles the window messages for session end, window sizing, data sent from another
 * window and the clipboard viewer chain. Each form is created once, localized, has its events
 * wired to this class's handlers and is registered with locMgr, so later calls return the same
 * instance. Clipboard changes are read on the UI thread, filtered for quick repeats on a worker
 * thread, then marshalled back through QueueDownload to LoadUrlList. Data from WM_COPYDATA is
 * split into arguments and each one goes either to ProcessPath or to LoadUrlList.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.TagAdapter;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Accessors

        private IMediaTagsWriter GetMediaTagsWriter()
        {
            // A constructor exception is swallowed and leaves the field null, so construction is
            // tried again on the next call; Init is only called on a new instance, so an instance
            // whose Init failed is kept and not initialized again.
            if (mediaTagsWriter == null)
            {
                try
                {
                    mediaTagsWriter = new MediaTagsWriter();
                }
                catch
                {
                }
                if (mediaTagsWriter != null)
                {
                    mediaTagsWriter.Init(PublicKey);
                }
            }

            // Callers get null both when construction failed and when initialization did not
            // succeed.
            if (mediaTagsWriter == null || !mediaTagsWriter.Initialized)
            {
                return null;
            }

            return mediaTagsWriter;
        }

        private OptionsForm GetOptionsForm()
        {
            // Event handlers are attached only when the form is created, so repeated calls never
            // subscribe the same handler twice.
            if (optionsForm == null)
            {
                optionsForm = new OptionsForm(this, presetCollection2.Presets);
                optionsForm.LocalizeForm(locMgr);
                optionsForm.CultureChanged += SelectLanguageMenuItem;
                optionsForm.CheckUpdatesClicked += OnCheckForUpdateClick;
                optionsForm.ClearHistoryClicked += RunDeferredRefresh;
                optionsForm.PerformRegistration += ActivateSubscription;
                optionsForm.InstallToolbar += LaunchPremiumMembershipOffer;
                locMgr.Add(optionsForm);
            }
            return optionsForm;
        }

        private TagsFormAdvanced GetTagsForm()
        {
            if (tagsForm == null)
            {
                tagsForm = new TagsFormAdvanced();
                tagsForm.LocalizeForm(locMgr);
                tagsForm.AutoTagsClicked += ConvertSelectedItem;
                locMgr.Add(tagsForm);
            }
            return tagsForm;
        }

        private HistoryForm GetHistoryForm()
        {
            if (historyForm == null)
            {
                historyForm = new HistoryForm(this);
                historyForm.LocalizeForm(locMgr);
                historyForm.RedownloadActionClick += OnRedownloadAction;
                historyForm.ExportHistory += ExportUrlList;
                historyForm.ClearHistory += ClearHistory;
                locMgr.Add(historyForm);
            }
            return historyForm;
        }

        private AVGDialogForm GetDialogForm()
        {
            if (avgDialog == null)
            {
                avgDialog = new AVGDialogForm(this);
                avgDialog.LocalizeForm(locMgr);
                locMgr.Add(avgDialog);
            }
            return avgDialog;
        }

        #endregion

        #region Methods

        /// <summary>Handles the RedownloadActionClick event of the HistoryForm control.</summary>
        /// <param name="url">The url to download again.</param>
        private void OnRedownloadAction(string url)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(3822));
            }
            LoadUrlList(url, false, false, false, false, false);
        }

        /// <summary>Handles the FormClosing event of the HistoryForm control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnHistoryFormClosing(object sender, FormClosingEventArgs e)
        {
            // The handler detaches itself, so it runs once per subscription even though the cached
            // history form is reused.
            GetHistoryForm().FormClosing -= OnHistoryFormClosing;

            // Items chosen for removal are taken out of both the queue and the loaded list before
            // the view is updated.
            foreach (DliItem item in GetHistoryForm().ItemsToRemove)
            {
                connectionInfo.QueueItems.Remove(item);
                connectionInfo.LoadedItems.Remove(item);
            }
            RemoveItems(GetHistoryForm().ItemsToRemove);

            // The busy state is cleared only when nothing is still loaded; the queue is then saved
            // and the loaded list emptied.
            if (connectionInfo.LoadedItems.Count == 0)
            {
                SetBusyState(connectionInfo, false);
            }
            connectionInfo.SaveQueue(true);
            connectionInfo.LoadedItems.Clear();
        }

        /// <summary>Handles clipboard text on a worker thread.</summary>
        /// <param name="argument">The clipboard text.</param>
        private void HandleArgumentsThread(object argument)
        {
            Log.Debug(StringTable.GetString(3904));

            string text = argument as string;
            bool isRepeat;
            // The lock guards lastArgument and lastCheckTime, since each clipboard change starts
            // its own thread.
            lock (pendingData)
            {
                // The same text within one second of the last accepted text counts as a repeat:
                // accepted at 0.0 s, the same text at 0.4 s is ignored, at 1.2 s it is accepted;
                // the time is not reset by a repeat.
                isRepeat = lastArgument == text && (DateTime.Now - lastCheckTime).TotalSeconds < 1d;
                if (!isRepeat)
                {
                    lastArgument = text;
                    lastCheckTime = DateTime.Now;
                }
            }

            if (!isRepeat && Visible && GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString()) && !string.IsNullOrEmpty(text))
            {
                QueueDownload(text);
            }

            Log.Debug(StringTable.GetString(3976));
        }

        /// <summary>Starts loading the given url on the UI thread.</summary>
        /// <param name="url">The url.</param>
        private void QueueDownload(string url)
        {
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the worker thread waits until LoadUrlList has returned
                // on the UI thread.
                Invoke(new VoidStringDelegate(QueueDownload), new object[] { url });
                return;
            }

            LoadUrlList(url, true, false, true, false, false);
        }

        /// <summary>Processes windows messages.</summary>
        /// <param name="m">The m.</param>
        protected override void WndProc(ref Message m)
        {
            const int WM_QUERYENDSESSION = 0x0011;
            const int WM_GETMINMAXINFO = 0x0024;
            const int WM_COPYDATA = 0x004A;
            const int WM_DRAWCLIPBOARD = 0x0308;
            const int WM_CHANGECBCHAIN = 0x030D;

            switch (m.Msg)
            {
                // Returning without calling the base handler, with a nonzero result, lets the
                // session end without this window processing session-end queries itself.
                case WM_QUERYENDSESSION:
                    m.Result = (IntPtr)1;
                    return;
                case WM_GETMINMAXINFO:
                    // Handled entirely by OnGetMinMaxInfo; the base handler is not called.
                    OnGetMinMaxInfo(m.HWnd, m.LParam);
                    return;
                case WM_COPYDATA:
                    {
                        RestoreIfMinimized();
                        AlnoZa.Utils.WinApi.COPYDATASTRUCT rpStr = (AlnoZa.Utils.WinApi.COPYDATASTRUCT)m.GetLParam(typeof(AlnoZa.Utils.WinApi.COPYDATASTRUCT));
                        // lpData is split on any of the characters of a string-table entry, and
                        // empty pieces are dropped.
                        string[] args = rpStr.lpData.Split(StringTable.GetString(4050).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        Log.Debug(StringTable.GetString(4056) + rpStr.lpData);
                        ProcessCopyData(args);
                        return;
                    }
                case WM_DRAWCLIPBOARD:
                    {
                        // The clipboard is read here on the UI thread; only the repeat check and
                        // queuing run on the new thread.
                        string text = Clipboard.GetText();
                        Thread thread = new Thread(HandleArgumentsThread);
                        thread.Start(text);
                        // Forwarding the message keeps the next viewer in the clipboard chain
                        // informed.
                        AlnoZa.Utils.WinApi.SendMessage(nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                        return;
                    }
                case WM_CHANGECBCHAIN:
                    // If the window leaving the chain is our next viewer, its successor in LParam
                    // takes its place; otherwise the notice is passed along the chain.
                    if (m.WParam == nextClipboardViewer)
                    {
                        nextClipboardViewer = m.LParam;
                    }
                    else
                    {
                        AlnoZa.Utils.WinApi.SendMessage(nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                    }
                    return;
            }

            base.WndProc(ref m);
        }

        /// <summary>Processes the copy data.</summary>
        /// <param name="args">The args.</param>
        public void ProcessCopyData(string[] args)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(4122));
            }

            string n;
            // Indexing starts at 1, so args[0] is never processed; with { x, "a", "b" } only "a"
            // and "b" are handled.
            for (int a = 1; a < args.Length; a++)
            {
                // Pumps pending messages between items so the window stays responsive during a
                // long list.
                Application.DoEvents();
                n = "";
                try
                {
                    // An argument whose extension cannot be read is skipped.
                    n = Path.GetExtension(args[a]);
                }
                catch (Exception)
                {
                    continue;
                }

                // Two extensions from the string table, compared case-insensitively, route the
                // argument to ProcessPath; anything else is loaded as a url with the same flags
                // QueueDownload uses.
                if (string.Compare(n, StringTable.GetString(4182), true) == 0
                    || string.Compare(n, StringTable.GetString(4196), true) == 0)
                {
                    ProcessPath(args[a], false, false);
                }
                else
                {
                    LoadUrlList(args[a], true, false, true, false, false);
                }
            }
        }

        #endregion
    }
}
