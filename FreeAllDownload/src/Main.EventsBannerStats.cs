/*
 * The partial Main form class handles window events such as drag and drop, mouse input, link
 * clicks and activation. It also reads the popular-format menu, lays out a web banner above the
 * download list and forwards statistics events to a StatMgr instance. Dropped file paths go to
 * ProcessPath one at a time, and dropped text goes to LoadUrlList. After a failed banner update
 * the code tries once more with a retry URL, and after more than three polling calls in a row it
 * switches to a fallback URL. The Report methods send nothing until statManager exists and reports
 * itself initialized, and they log exceptions instead of throwing them.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DownloadHelpers;
using AlnoZa.AppFx;
using AlnoZa.SlibPinv;
using AlnoZa.Utils;

#endregion

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Events

        /// <summary>
        /// A finished Thread cannot be started again, so a new one is created only once the old one
        /// is no longer alive. workerThread must already be non-null before the first call.
        /// Start(true) passes true as the object argument to CheckForUpdate.
        /// </summary>
        void StartWorkerThread(object sender, EventArgs e)
        {
            if (!workerThread.IsAlive)
            {
                workerThread = new Thread(CheckForUpdate);
                workerThread.Start(true);
            }
        }

        /// <summary>
        /// Any dragged data is accepted as a copy here; the format is only examined in
        /// HandleDragDrop.
        /// </summary>
        void OnDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        void HandleDragDrop(object sender, DragEventArgs e)
        {
            // FileDrop data arrives as a string array of paths. If it is absent, the text branch
            // runs, and s is passed on as null when the drop carried no text either.
            var arr = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (arr != null)
            {
                foreach (var file in arr)
                {
                    ProcessPath(file, true, false);
                }
            }
            else
            {
                var s = e.Data.GetData(DataFormats.Text) as string;
                LoadUrlList(s, false, false, true, false, false);
            }
        }

        /// <summary>
        /// Drops on mainView go through the same handler, so they are processed exactly like other
        /// drops.
        /// </summary>
        void mainView_DragDrop(object sender, DragEventArgs e)
        {
            HandleDragDrop(sender, e);
        }

        void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse movement is forwarded only while the startup control exists and is shown.
            if (startupControl != null && startupControl.Visible)
            {
                startupControl.OnMouseMove();
            }
        }

        void OpenLinkInBrowser(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // For this program ID the SecondaryLabel value is opened instead of the about link,
            // and the method returns early. A nonzero result from OpenUrlInBrowser counts as
            // failure and is logged together with the URL.
            if (Programs.GetProgramID(Id) == Programs.ID.FreeDailymotionDownload)
            {
                if (NetUtils.OpenUrlInBrowser((string)DownloadUtilities.SecondaryLabel) != 0)
                {
                    Log.Error(Resources.GetString(Id, ResKey.PRODUCT_ERROR) + "(" + DownloadUtilities.SecondaryLabel + ")" +
                              Res.Common.GetString("ERROR_OPEN_DEFAULT_BRWOSER"));
                }

                return;
            }

            var url = Resources.AboutLinkUrl;

            if (NetUtils.OpenUrlInBrowser(url) != 0)
            {
                Log.Error(Resources.GetString(Id, ResKey.PRODUCT_ERROR) + "(" + url + ")" +
                          Res.Common.GetString("ERROR_OPEN_DEFAULT_BRWOSER"));
            }
        }

        void OnBannerTick(object sender, EventArgs e)
        {
            // Passing polling as false resets pollCounter to zero on every tick, so calls from
            // here never take the fallback branch.
            UpdateBannerLayout(false, false);
        }

        void OnActivated(object sender, EventArgs e)
        {
            // Activation reuses the OnDialogClosed handler.
            OnDialogClosed(sender, e);
        }

        void OnTextBoxMouseDown(object sender, MouseEventArgs e)
        {
            // Only a left click brings the form to the front and restores it from a minimized or
            // maximized state.
            if (e.Button != MouseButtons.Left)
                return;
            Activate();
            WindowState = FormWindowState.Normal;
        }

        #endregion

        #region Popular list

        IList<MediaFormatHelper.PopularListItem> GetPopularListItems()
        {
            // Items are collected from every non-separator menu entry that has a Tag. Because of
            // the as cast, a Tag of any other type adds null to the list.
            IList<MediaFormatHelper.PopularListItem> items = new List<MediaFormatHelper.PopularListItem>();

            foreach (ToolStripItem item in popularMenu.DropDownItems)
            {
                if (!(item is ToolStripSeparator) && item.Tag != null)
                {
                    items.Add(item.Tag as MediaFormatHelper.PopularListItem);
                }
            }

            return items;
        }

        void RefreshPopularList()
        {
            // The list is rebuilt only while its form is visible; otherwise the call does nothing.
            if (popularListForm.Visible)
            {
                popularListForm.UpdatePopularList(BuildPopularList());
            }
        }

        #endregion

        #region Banner

        void UpdateBannerLayout(bool polling = false, bool isRetry = false)
        {
            if (webBanner == null || !webBanner.Visible)
                return;

            Log.Debug("Updating web banner");

            // The combined height is captured before UpdateBanner, which may change
            // webBanner.Height. For example, a list of 400 and a banner of 90 give 490; if the
            // banner becomes 120, the list is resized to 370.
            var listHeight = downloadList.Height + webBanner.Height;

            // pollCounter counts consecutive polling calls, and any non-polling call resets it.
            // With polling, the fourth call in a row raises it to 4, takes the fallback branch and
            // sets it back to 0.
            if (polling)
                pollCounter++;
            else
                pollCounter = 0;

            var error = "";
            int result;

            if (polling && pollCounter > 3)
            {
                AdsHelper.CommonAdsUrl adsUrl = GetFallbackAdsUrl();
                pollCounter = 0;
                result = webBanner.UpdateBanner(adsUrl, out error, false);
            }
            else
            {
                AdsHelper.CommonAdsUrl adsUrl = isRetry ? GetRetryAdsUrl() : GetAdsUrl();

                // A missing URL is treated as failure with result -1, so the retry step below
                // still runs.
                if (adsUrl == null)
                {
                    result = -1;
                    error = "Ads url is empty";
                }
                else
                {
                    result = webBanner.UpdateBanner(adsUrl, out error, true);
                }
            }

            if (result != 0)
            {
                Log.Error("Web banner update failed: " + error);

                // The retry call passes isRetry as true, so recursion stops after one level. With
                // polling true, that retry increments pollCounter again.
                if (!isRetry)
                    UpdateBannerLayout(polling, true);
            }

            // The banner is placed directly above headerLabel whether or not the update succeeded.
            webBanner.Location = new Point(0, headerLabel.Top - webBanner.Height);
            downloadList.Height = listHeight - webBanner.Height;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both flags are read and written under syncLock, so they can be used from other threads
        /// such as the worker thread.
        /// </summary>
        bool ExtendedStatistics
        {
            get
            {
                lock (syncLock)
                {
                    return (extendedStatistics);
                }
            }
            set
            {
                lock (syncLock)
                {
                    extendedStatistics = value;
                }
            }
        }

        bool StatisticsEnabled
        {
            get
            {
                lock (syncLock)
                {
                    return (statisticsEnabled);
                }
            }
            set
            {
                lock (syncLock)
                {
                    statisticsEnabled = value;
                }
            }
        }

        #endregion

        #region SPT Init

        /// <summary>
        /// Every Report method checks this gate first; a null or uninitialized manager makes the
        /// report a silent no-op.
        /// </summary>
        bool IsStatManagerReady()
        {
            if (statManager == null)
                return false;

            if (!statManager.isInitialized())
                return false;

            // Reports are sent only while StatisticsEnabled is true. An initialized manager is still skipped
            // when the app is not busy.
            return StatisticsEnabled;
        }

        /// <summary>
        /// Creates the manager if absent and initializes it if needed, returning true only when
        /// neither step throws. After a failure statManager may stay non-null but uninitialized,
        /// and a later call tries initialize again on the same instance.
        /// </summary>
        bool InitializeStatManager()
        {
            var statCreated = false;

            try
            {
                if (statManager == null)
                    statManager = new StatMgr();

                if (!statManager.isInitialized())
                    statManager.initialize();

                statCreated = true;
            }
            catch (StatMgrException m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.initialize] failed!" + Environment.NewLine + "SYSTEM ERROR: " +
                              m.SystemError +
                              "/" + Environment.NewLine + "CUSTOM ERROR: " + m.CustomError + Environment.NewLine +
                              m);
            }
            catch (Exception m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.initialize] unknown exception:" + m);
            }

            return statCreated;
        }

        void ReportAdsShowError(string error)
        {
            if (!IsStatManagerReady())
                return;

            try
            {
                statManager.onAdsShowError(error);
            }
            catch (StatMgrException m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onAdsShowError] failed!" + Environment.NewLine + "SYSTEM ERROR: " +
                              m.SystemError +
                              "/" + Environment.NewLine + "CUSTOM ERROR: " + m.CustomError + Environment.NewLine +
                              m);
            }
            catch (Exception m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onAdsShowError] unknown exception:" + m);
            }
        }

        void ReportSignatureError(IList<string> sSignErrData)
        {
            if (!IsStatManagerReady())
                return;

            try
            {
                // Exactly three items are sent as separate arguments. Any other count is joined
                // with ", " into the third argument, with the first two left empty: ["a","b"]
                // becomes "a, b", and an empty list becomes an empty string. A null list throws
                // and is logged by the general handler.
                if (sSignErrData.Count != 3)
                {
                    Log.Debug("Unexpected signature error data");

                    var data = "";
                    foreach (var item in sSignErrData)
                    {
                        // The separator test uses IndexOf, which finds an item's first position,
                        // so a value that also appears earlier in the list is compared at that
                        // earlier index.
                        data = data + item + (sSignErrData.IndexOf(item) != sSignErrData.Count - 1 ? ", " : "");
                    }

                    statManager.onSignatureError("", "", data);
                }
                else
                {
                    statManager.onSignatureError(sSignErrData[0], sSignErrData[1], sSignErrData[2]);
                }
            }
            catch (StatMgrException m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onSignatureError] failed!" + Environment.NewLine + "SYSTEM ERROR: " +
                              m.SystemError +
                              "/" + Environment.NewLine + "CUSTOM ERROR: " + m.CustomError + Environment.NewLine +
                              m);
            }
            catch (Exception m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onSignatureError] unknown exception:" + m);
            }
        }

        void ReportMediaItemRequiresAuth()
        {
            if (!IsStatManagerReady())
                return;

            try
            {
                // Follows the same pattern as the other Report methods: check the gate, call the
                // manager, and log StatMgrException details or any other exception without
                // rethrowing.
                statManager.onMediaItemRequiresAuthAdded();
            }
            catch (StatMgrException m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onMediaItemRequiresAuthAdded] failed!" + Environment.NewLine + "SYSTEM ERROR: " +
                              m.SystemError +
                              "/" + Environment.NewLine + "CUSTOM ERROR: " + m.CustomError + Environment.NewLine +
                              m);
            }
            catch (Exception m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onMediaItemRequiresAuthAdded] unknown exception:" + m);
            }
        }

        void ReportMediaItemAdded(int code)
        {
            if (!IsStatManagerReady())
                return;

            try
            {
                // The code is passed through to the manager unchanged.
                statManager.onMediaItemAdded(code);
            }
            catch (StatMgrException m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onMediaItemAdded] failed!" + Environment.NewLine + "SYSTEM ERROR: " +
                              m.SystemError +
                              "/" + Environment.NewLine + "CUSTOM ERROR: " + m.CustomError + Environment.NewLine +
                              m);
            }
            catch (Exception m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onMediaItemAdded] unknown exception:" + m);
            }
        }

        void ReportMediaItemAddedDetailed(int code, long value)
        {
            if (!IsStatManagerReady())
                return;

            try
            {
                // Calls the two-argument overload of onMediaItemAdded with the extra long value;
                // the error messages match the single-argument version.
                statManager.onMediaItemAdded(code, value);
            }
            catch (StatMgrException m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onMediaItemAdded] failed!" + Environment.NewLine + "SYSTEM ERROR: " +
                              m.SystemError +
                              "/" + Environment.NewLine + "CUSTOM ERROR: " + m.CustomError + Environment.NewLine +
                              m);
            }
            catch (Exception m)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("[statMgr.onMediaItemAdded] unknown exception:" + m);
            }
        }

        #endregion
    }
}
