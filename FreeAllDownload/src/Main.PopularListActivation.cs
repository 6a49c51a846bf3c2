/*
 * Fills the main window's Popular menu and loads a chosen entry's URL, and runs license
 * activation. BuildPopularList turns six parallel lists into PopularListItem entries, dropping
 * some titles depending on the program type. UpdatePopListMenu rebuilds the menu from such items
 * and stores each item in its menu entry's Tag, which OnPopularItemClick reads back.
 * ActivateSubscription runs on the UI thread, picks credentials for the configured proxy mode and
 * calls the server activation. On success it calls HandleActivationResult, which clears a registry
 * flag, refreshes settings and hides the startup UI through HideStartupUi.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using DownloadHelpers;
using SubscriptionMgr2 = AlnoZa.SubscriptionMgr2;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Walks the six parallel lists by index and skips titles filtered for the current program.
        /// With the titles below, the converter build drops Youtube_History and Youtube_Explore and
        /// keeps four entries. Any other build keeps all six, because none of them is in the
        /// audio-only list.
        /// </summary>
        private List<MediaFormatHelper.PopularListItem> BuildPopularList()
        {
            // Titles are enum member names taken with nameof, so the filters below compare plain
            // strings. The lists built here must keep the same length and order, since index i
            // reads from each of them.
            List <string>titles = new List<string>() {nameof(YouTubeHelper.YoutubeTopListType.Youtube_History), nameof(YouTubeHelper.YoutubeTopListType.Youtube_Explore), 
                nameof(YouTubeHelper.YoutubeTopListType.WorldwideTop), nameof(YouTubeHelper.YoutubeTopListType.MusicTop),
                nameof(YouTubeHelper.YoutubeTopListType.MostRecently), nameof(YouTubeHelper.YoutubeTopListType.Trending)};

            List <string>urls = new List<string>() {  YouTubeHelper.YOUTUBE_HISTORY_ID, YouTubeHelper.YOUTUBE_EXPLORE_ID,
                YouTubeHelper.YOUTUBE_TOPLIST_WORLDWIDE_TOP_ID,YouTubeHelper.YOUTUBE_TOPLIST_MUSIC_TOP_ID,
                   YouTubeHelper.YOUTUBE_TOPLIST_RECENTLY_ID,YouTubeHelper.YOUTUBE_TOPLIST_TRENDING_ID};

            List<string> imageResourceNames = new List<string>() {MediaFormatHelper.POPULAR_LIST_YOU_TUBE_HISTORY_IMAGE,MediaFormatHelper.POPULAR_LIST_YOU_TUBE_EXPLORE_IMAGE,
                MediaFormatHelper.POPULAR_LIST_YOU_TUBE_TOPLIST_WORLDWIDE_TOP_IMAGE, MediaFormatHelper.POPULAR_LIST_YOU_TUBE_TOPLIST_MUSIC_TOP_IMAGE,
                MediaFormatHelper.POPULAR_LIST_YOU_TUBE_TOPLIST_RECENTLY_IMAGE, MediaFormatHelper.POPULAR_LIST_YOU_TUBE_TOPLIST_TRENDING_IMAGE};
            // Every entry gets id 0 and category value 0, cast to PopularListCategory when the
            // item is built.
            List < uint> ids = new List<uint> (){ 0, 0, 0, 0, 0, 0};
            List<int> categories = new List<int>() { 0, 0, 0, 0, 0, 0};
                            
            List<MediaFormatHelper.PopularListItem> pfl = new List<MediaFormatHelper.PopularListItem>();

            Programs.ID program = Programs.GetProgramID(Id);
            // This flag decides which of the two skip filters below applies.
            bool converter = program == Programs.ID.FreeYouTubeToMP3ConverterClassic;

            for (int i = 0; i < titles.Count; i++)
            {
                if (titles[i] == nameof(YouTubeHelper.YoutubeTopListType.YouTube_Stars) || titles[i] == nameof(YouTubeHelper.YoutubeTopListType.YouTube_Rising_Stars))
                    continue;

                // Converter builds skip account and browsing lists.
                if (converter && (titles[i] == nameof(YouTubeHelper.YoutubeTopListType.Youtube_History) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.Youtube_Explore)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.Youtube_WhatToWatch)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.Youtube_Videos)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.Youtube_Subscriptions)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.Youtube_MyVideos)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.Youtube_LiveDownload)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.Youtube_Shorts))))
                    continue;
                // Non-converter builds skip the audio-oriented lists.
                if (!converter && (titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_Music)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_Published_Audio)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_Auto_Generated)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_Learning)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_Nature_Audio)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_Meeting_Recordings)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_SamplePacks)) ||
                    titles[i].Equals(nameof(YouTubeHelper.YoutubeTopListType.YouTube_Audiobooks))))
                    continue;

                MediaFormatHelper.PopularListItem item = new MediaFormatHelper.PopularListItem(urls[i], titles[i], ids[i], (MediaFormatHelper.PopularListCategory)categories[i], imageResourceNames[i]);
                pfl.Add(item);
            }

            return pfl;
        }

        /// <summary>
        /// Clears the menu first so repeated calls do not stack entries. A null or empty list
        /// leaves only the about item. A separator is added when GroupId rises, so items are
        /// expected in ascending group order. Groups 0,0,1,2 get separators before the first 1 and
        /// before the 2. A drop to a lower group adds none.
        /// </summary>
        private void UpdatePopListMenu(IList<MediaFormatHelper.PopularListItem> items)
        {
            popularMenu.DropDownItems.Clear();

            if (items == null || items.Count == 0)
            {
                popularMenu.DropDownItems.Add(aboutUsMenuItem);
                return;
            }

            // Starting from the first item's group means no separator goes above the first entry.
            uint lastGroupId = items[0].GroupId;

            // If building an entry throws, the entries added so far stay in the menu. The trailing
            // separator and about item are still added after the catch.
            try
            {
                foreach (MediaFormatHelper.PopularListItem pfli in items)
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    // Latest and LatestFunny categories format the title into a localized
                    // template. Other categories show the title unchanged.
                    menuItem.Text = (pfli.Category == MediaFormatHelper.PopularListCategory.Latest) ? string.Format(AlnoZa.YouTubeResources.Strings.LatestFrom, pfli.Title) : (pfli.Category == MediaFormatHelper.PopularListCategory.LatestFunny) ? string.Format(AlnoZa.YouTubeResources.Strings.LatestFunnyFrom, pfli.Title) : pfli.Title;
                    // The click handler reads the item back from Tag.
                    menuItem.Tag = pfli;
                    if (!string.IsNullOrEmpty(pfli.ImageResourceName))
                    {
                        menuItem.Image = DownloadUtilities.LoadResourceImage(pfli.ImageResourceName);
                    }
                    menuItem.Click += new EventHandler(OnPopularItemClick);

                    // Only a strictly larger GroupId starts a new visual group.
                    if (lastGroupId < pfli.GroupId)
                    {
                        popularMenu.DropDownItems.Add(new ToolStripSeparator());
                        lastGroupId = pfli.GroupId;
                    }
                    popularMenu.DropDownItems.Add(menuItem);

                }
            }
            catch (Exception)
            {
            }

            // These two entries always close the menu, after the item entries.
            popularMenu.DropDownItems.Add(popularMenuSeparator);
            popularMenu.DropDownItems.Add(aboutUsMenuItem);
        }

        /// <summary>
        /// Casts sender directly, so it relies on being hooked only to ToolStripMenuItem clicks. A
        /// Tag that is not a PopularListItem makes the click do nothing.
        /// </summary>
        void OnPopularItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;

            MediaFormatHelper.PopularListItem item = menuItem.Tag as MediaFormatHelper.PopularListItem;
            if (item != null)
                LoadUrlList(item.Url, false, false, false, false, false);
        }

        #region AVG

        #region checkSubscription related code
        /// <summary>
        /// The checkbox shows the inverse of the stored NotifyAboutRunningAvg value. The dialog can
        /// change it through ref, and the result is stored back inverted. A stored false shows a
        /// checked box, and unchecking it stores true.
        /// </summary>
        void ShowRunningAvgDialog()
        {
            AVGDialogForm avgDlg = GetDialogForm();
            bool show_checkbox = !GetProvider().getBool(PropertyNames.NotifyAboutRunningAvg.ToString());
            avgDlg.ShowModal(ref show_checkbox);
            GetProvider().set(PropertyNames.NotifyAboutRunningAvg.ToString(), !show_checkbox);
        }


        /// <summary>
        /// Acts only while m_bActivated is false, and only when the RecentlyActivated value exists
        /// under the program's HKEY_CURRENT_USER key. It deletes that value, so the reset runs once
        /// per flag. Registry or settings errors are swallowed.
        /// </summary>
        void HandleActivationResult(SubscriptionMgr2.ActivationResult ar)
        {
            if (!m_bActivated)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("user activated license first time");
                }

                //remove activation limit flag
                try
                {
                    Regedit regEdit = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.DVS_REG_KEY, true);
                    regEdit.Open(true);

                    if (regEdit.IsValueExists(Defs.PN.RecentlyActivated.ToString()))
                    {
                        // Subscription info is reloaded before download settings are reset and the
                        // startup UI is hidden.
                        ReadSubscriptionInfo();

                        GetProvider().set(PropertyNames.EnableAcceleratedDownload.ToString(), true);
                        GetProvider().set(PropertyNames.NumberOfConnectionsThroughProxy.ToString(), DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);

                        regEdit.DeleteValue(Defs.PN.RecentlyActivated.ToString(), false);

                        // HideStartupUi acts only if m_bActivated is true. It was false on entry,
                        // so closing the banner or startup control depends on it being set by the
                        // steps above.
                        HideStartupUi();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Each part closes only when activated, present and visible; otherwise the call does
        /// nothing.
        /// </summary>
        private void HideStartupUi()
        {
            if (m_bActivated && webBanner != null && webBanner.Visible)
            {
                webBanner.CloseBanner();
            }
            if (m_bActivated && startupControl != null && startupControl.Visible)
            {
                OnStartupClosed();
            }
        }

        #region LicenseMgrAPI related code

        SubscriptionMgr2.ActivationResult ActivateSubscription(SubscriptionMgr2.ActivationData oActivationData)
        {
            // When called off the UI thread, the call is re-run on the UI thread and its result is
            // handed back to this caller.
            if (InvokeRequired)
            {
                return (SubscriptionMgr2.ActivationResult)Invoke(new ActivationHandler(ActivateSubscription), new object[] { oActivationData });
            }

            // The stored integer is cast to the proxy mode that selects the credential keys below.
            AlnoZa.Utils.NetUtils.ProxyConfiguration ptcfgProxyConfiguration = (NetUtils.ProxyConfiguration)GetProvider().getInt(Defs.CommonPN.UseProxy.ToString());
            // Name of the License Key
            string strLicenseKeyString = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData) + SubscriptionMgr2.SubscriptionHelper.NewSubscriptionFileName;

            try
            {
                // A license file left at this path is removed before the path is passed to the
                // server call. Failure to delete is ignored.
                if (FileUtils.IsFileExists(strLicenseKeyString))
                    FileUtils.DeleteFile(strLicenseKeyString);
            }
            catch { }

            // NoProxy uses the plain user name and password with an empty address and port.
            // SystemProxy reads the SystemProxy keys, and any other mode reads the Proxy keys.
            string strProxyUserName = (ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.NoProxy)
            ? GetProvider().getString(Defs.PN.UserName.ToString())
            : GetProvider().getString((ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.SystemProxy)
                                     ? Defs.PN.SystemProxyUserName.ToString()
                                     : Defs.PN.ProxyUserName.ToString());
            string strProxyPassword = (ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.NoProxy)
                                           ? GetProvider().getString(Defs.PN.UserPassword.ToString())
                                           : GetProvider().getString((ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.SystemProxy)
                                                                          ? Defs.PN.SystemProxyPassword.ToString()
                                                                          : Defs.PN.ProxyPassword.ToString());
            string strProxyAddress = (ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.NoProxy)
                                              ? ""
                                              : GetProvider().getString((ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.SystemProxy)
                                                                             ? Defs.PN.SystemProxyAddress.ToString()
                                                                             : Defs.PN.ProxyAddress.ToString());
            string strPort = (ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.NoProxy)
                                  ? ""
                                  : GetProvider().getString((ptcfgProxyConfiguration == NetUtils.ProxyConfiguration.SystemProxy)
                                                                 ? Defs.PN.SystemProxyPort.ToString()
                                                                 : Defs.PN.ProxyPort.ToString());
            int nPort = 80;
            // int.TryParse writes 0 into nPort when strPort is empty or not a number. With NoProxy
            // the port passed on is therefore 0, not 80.
            int.TryParse(strPort, out nPort);

            SubscriptionMgr2.ActivationResult ar = getSSManager().activateSubscriptionOnServer(SubscriptionMgr2.SubscriptionHelper.ActivationAddress,
                                                            oActivationData.sActivationKey, "", oActivationData.sHardwareId,
                                                            oActivationData.sProductId, "", strLicenseKeyString,
                                                            strProxyAddress, nPort, strProxyUserName, strProxyPassword);

            // Every attempt logs all result codes, whatever the outcome.
            Log.Info(String.Format("License activation: ErrorCode = {0}; ExtendedErrorCode = {1}; WebServerActivationState = {2}; WebServerActivationInfo = {3}; WebServerErrorCode = {4}",
                                        ar.ErrorCode, ar.ExtendedErrorCode, ar.WebServerActivationState,
                                        ar.WebServerActivationInfo, ar.WebServerErrorCode));

            // State 0 judges by ErrorCode; any other state judges by ExtendedErrorCode. State 1
            // passes this check whatever the code, but ErrorCode must still be 0. For example,
            // state 2 with ExtendedErrorCode 0 and ErrorCode 0 is handled, while state 1 with
            // ErrorCode 3 is not.
            int code = (ar.WebServerActivationState == 0) ? ar.ErrorCode : ar.ExtendedErrorCode;
            if (code == 0 || (ar.WebServerActivationState == 1))
            {
                if (ar.ErrorCode == 0)
                {
                    HandleActivationResult(ar);

                    if (ar.WebServerActivationState == 1)
                    {
                        // For state 1 the server info value is read as an activation-info enum,
                        // and HidLimit brings up a warning.
                        SubscriptionMgr2.SubscriptionMgrDefs.SActivationInfo info = (SubscriptionMgr2.SubscriptionMgrDefs.SActivationInfo)ar.WebServerActivationInfo;
                        if (info == SubscriptionMgr2.SubscriptionMgrDefs.SActivationInfo.HidLimit)
                        {
                            ShowWarning();
                        }
                    }
                }
            }

            // The result is returned whether or not activation succeeded, so callers check it
            // themselves.
            return ar;
        }
        #endregion LicenseMgrAPI related code

        /// <summary>
        /// Returns the stored field as it stands, with no check that the folder exists.
        /// </summary>
        public string GetDefaultOutputFolder()
        {
            return defaultOutputFolder;
        }
    }
}
