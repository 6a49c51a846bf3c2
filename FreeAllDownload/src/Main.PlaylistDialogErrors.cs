/*
 * Handles the main window's playlist and item actions. A playlist form is built on demand, and its
 * action events are wired back to handlers here. Other handlers drive the download-options,
 * stream-format and tags dialogs, and route a failed item's error code to the matching prompt,
 * browser page or settings tab. The playlist form lives in one field: GetPlaylist creates and
 * wires it when the field is null, and ShowDownloadOptions disposes and clears it so the next call
 * builds a new one. Tag edits start the conversion of completed items on a separate thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.RockIdHelper;
using AlnoZa.VideoUtils;

using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// The learn-more action is handled as a failed item: itemId is ignored and
        /// HandleDownloadError chooses the response from the item's stored error.
        /// </summary>
        private void OnLearnMoreClick(DliItem item, ulong itemId)
        {
            HandleDownloadError(item);
        }

        private IPlaylist GetPlaylist()
        {
            // The handlers below are attached only when a new form is built, so one form never
            // gets duplicate subscriptions from this method.
            if (playlistForm == null)
            {
                // create playerform
                playlistForm = new PlaylistForm(GetProvider());

                // Before the form is used, it takes the accessibility flag from the provider and a
                // copy of this window's form settings.
                playlistForm.Blind = GetProvider().getBool(PropertyNames.NonVisualAccessSupport.ToString());
                CopyFormSetting(playlistForm, GetFormSetting(this));

                playlistForm.RedownloadActionClick += new VoidStringDelegate(this.OnRedownloadClick);
                playlistForm.CancelActionClick += new TaskActionClickDelegate(this.OnCancelClick);
                playlistForm.PauseActionClick += new TaskActionClickDelegate(this.PauseDownloadingItem);
                playlistForm.ResumeActionClick += new TaskActionClickDelegate(this.ResumeDownloadingItem);
                playlistForm.LearnMoreActionClick += new TaskActionClickDelegate(this.OnLearnMoreClick);
                playlistForm.TagsButtonClick += new TagsClickDelegate(this.OnTagsButtonClick);
                playlistForm.showAllFormatsClick += new TaskActionClickDelegate(this.OnShowAllFormatsClick);
                playlistForm.setDefaultFormatClick += new VoidDelegate(this.OnSetDefaultFormatClick);
            }
            return playlistForm;
        }

        private void OnSetDefaultFormatClick()
        {
            this.ApplyQualityPreset();
            this.QueueItemsForDownload();
        }

        private void OnShowAllFormatsClick(DliItem item, ulong itemId)
        {
            DliItem foundItem = null;
            // Only multi-items are searched, and the first sub-item whose info Id equals itemId
            // wins. For a single item, or when no Id matches, foundItem stays null and nothing is
            // re-detected.
            if (item.IsMultiItem)
            {
                // multiple items
                foreach (var subItem in (item.UserData as DliItemInfo).SubItems)
                {
                    if ((subItem.UserData as DliItemInfo).Id == itemId)
                    {
                        foundItem = subItem;
                        break;
                    }
                }
            }

            if (foundItem != null)
            {
                CreateDetectHelper().AddTask(foundItem, VideoDownloadHelper.Mode.ReDetect, 0);
            }
        }

        private void OnTagsButtonClick(IList<DliItem> items)
        {
            // An empty list passes this check. Example: with three items where one is still
            // downloading, the loop stops at that item and the user only gets the message.
            bool allItemsComplete = true;
            foreach (var item in items)
            {
                if (item.State != DliItem.ItemState.Completed)
                {
                    allItemsComplete = false;
                    break;
                }
            }
            if (!allItemsComplete)
            {
                MessageBox.Show(CommonData.BeAbleSetTagsAfterDownloadComplete, CommonData.Information, MessageBoxButtons.OK);
                return;
            }

            // here we can set tags
            TagsFormStateData tagsFormStateData;
            // Conversion infos and the tags form's starting state come from the items, and the
            // edited values are written back only when the form returns true.
            IList<ConversionInfo> convInfos = CollectConversionInfos(items, out tagsFormStateData);
            TagsFormStateData tagsFormStateDataResult;
            if (GetTagsForm().ShowModal(this, convInfos, out tagsFormStateDataResult, tagsFormStateData, true))
            {
                // start retagging immediately
                AssignConversionInfos(convInfos, tagsFormStateDataResult);
                // ConvertCompletedItems runs on its own thread and gets the same items list as its
                // object argument, so the UI thread does not wait for the conversion.
                Thread thread = new Thread(new ParameterizedThreadStart(ConvertCompletedItems));
                thread.Start(items);
            }
        }

        private void ShowDownloadOptions(DliItem item)
        {
            if (GetPlaylist().ShowDialog(item, GetProvider().getString(Defs.PN.OutputFolder.ToString()), presetCollection2.Presets, GetSelectedPreset()) == DialogResult.OK)
            {
                DliItemInfo info;
                if (!DownloadUtilities.TryGetItemInfo(item, out info))
                    return;

                // Copies the dialog's selection back to the row. With 10 sub-items of which 4 are
                // checked, VideoCount becomes 10 and CheckedVideoCount becomes 4; a null
                // CheckedSubItems counts as 0.
                item.Duration = (int)info.SelectedVideosDuration;
                if (info.SubItems == null)
                    return;

                int checkedCount = info.CheckedSubItems != null ? info.CheckedSubItems.Count : 0;
                item.VideoCount = info.SubItems.Count;
                item.CheckedVideoCount = checkedCount;
                UpdateButtons();
            }

            // Disposing the form and nulling the field makes the next GetPlaylist call build and
            // wire a new form.
            playlistForm.Dispose();
            playlistForm = null;
        }

        private void ShowStreamContextMenu(DliItem item)
        {
            DliItemInfo info;
            if (!DownloadUtilities.TryGetItemInfo(item, out info))
                return;

            // Without stream definitions no menu is built or shown.
            if (info.StreamDefs == null || info.StreamDefs.Count == 0)
                return;

            BuildFormatMenu(info);
            // The menu opens at the point the download list reports for this item's row.
            contextMenu.Show(downloadList.GetRowSpecialPoint(item));
        }

        private void OnCancelClick(DliItem item, ulong itemId)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringTable.GetString(16630) + itemId);

            // When debug logging is on, the itemId is logged; the item is then passed with false
            // to UpdateItemState.
            UpdateItemState(item, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRedownloadClick(string e)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(16742));
            }
            // The string from the playlist form is handed to LoadUrlList with fixed flags.
            LoadUrlList(e, false, true, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckForUpdateClick(object e, EventArgs m)
        {
            updateChecker.checkForUpdate(true, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunDeferredRefresh()
        {
            ClearHistory();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertSelectedItem()
        {
            // The item comes from the playlist form's first selected video item when that form is
            // visible, otherwise from the first selected row of the download list. If the field is
            // null, GetPlaylist builds a form that is not yet visible, so the download list is
            // used. The chosen selection must hold at least one item.
            ConversionItem convItem = (GetPlaylist() as PlaylistForm).Visible
                ? ((GetPlaylist() as PlaylistForm).GetSelectedVideoItems()[0].UserData as DliItemInfo).ConvItem
                : (downloadList.SelectedItems[0].UserData as DliItemInfo).ConvItem;

            StartTagging(convItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPremiumOffer()
        {
            LaunchPremiumMembershipOffer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDownloadError(DliItem item)
        {
            // These defaults stay in place when the item has no info: code 1, an empty message and
            // no connection error.
            uint errorCode = 1;
            string errorMessage = "";
            bool connectionError = false;
            LinkedMessageBox linkedMessageBox = new LinkedMessageBox(this);
            DliItemInfo info;

            Log.Debug(StringTable.GetString(16206) + errorCode);

            if (DownloadUtilities.TryGetItemInfo(item, out info))
            {
                errorMessage = info.LastErrorMessage;
                errorCode = info.LastError;
                // Codes 1006 and 3000 count as connection errors. Since 3000 returns in its own
                // branch below, connectionError in the final dialog can only come from 1006.
                connectionError = info.LastError == 1006 || info.LastError == 3000;
            }

            // Each branch returns, so the checks run in this order and the first match decides the
            // response.
            if (errorCode == 4002)
            {
                string prompt = (string)GetInstallFlashPlayerText();
                if (MessageBox.Show(prompt, GetMessageCaption(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                    try
                    {
                        // A failure to start the process is only logged.
                        StartProcess(StringTable.GetString(16226), DownloadUtilities.ExtraLabel);
                    }
                    catch (Exception e)
                    {
                        Log.Debug(StringTable.GetString(16254) + e.Message);
                    }
                }
                return;
            }

            if (errorCode >= VssErrCodes.WinInetErrorCodeBase)
            {
                ShowConnectionError(errorCode, item.Url);
                return;
            }

            if (errorCode == 1001)
            {
                ShowLinkedMessageBox();
                return;
            }

            if (errorCode == 4001)
            {
                // Code 4001 sets the animation timer's Tag to 1, starts the timer and sends an
                // analytics event built from three table strings.
                animationTimer.Tag = 1;
                animationTimer.Start();
                sendDvsAnalyticsEvent(new List<string>()
                {
                    StringTable.GetString(16302),
                    StringTable.GetString(16320),
                    StringTable.GetString(16332)
                });
                return;
            }

            string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            // Three UI culture names are replaced by a fourth before the site address is
            // formatted; any other culture is used unchanged.
            if (cultureName == StringTable.GetString(16354) ||
                cultureName == StringTable.GetString(16368) ||
                cultureName == StringTable.GetString(16382))
            {
                cultureName = StringTable.GetString(16396);
            }

            string siteUrl = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.CompanyWwwRootUrlLangTemplate, cultureName, false, 0);
            // When the formatted address lacks one fixed ending, another is appended, and the FAQ
            // part then completes faqUrl.
            if (!siteUrl.EndsWith(StringTable.GetString(16410)))
                siteUrl = siteUrl + StringTable.GetString(16416);
            string faqUrl = siteUrl + DvsUrls.FaqErrDldPart;

            // From here on the error code read above is checked; it stays 1 when the info is missing.
            if (errorCode == 825)
            {
                MessageBox.Show(this, StringTable.GetString(16422), GetMessageCaption(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (errorCode == 3000)
            {
                if (MessageBox.Show(this, errorMessage, GetMessageCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    string url = item.Url;
                    // OpenUrlInBrowser returning non-zero is treated as failure and is only
                    // logged.
                    if (NetUtils.OpenUrlInBrowser(url) != 0)
                        Log.Error(StringTable.GetString(16560) + url + StringTable.GetString(16602));
                }
                return;
            }

            if (errorCode == 3001)
            {
                if (ShowBrowserPrompt())
                {
                    // When the prompt returns true, the item's URL is stored on pollTimer.Tag
                    // before the timer starts. The item is then removed from the list and the wait
                    // form is shown.
                    pollTimer.Tag = item.Url;
                    pollTimer.Start();
                    RemoveItems(new List<DliItem>() { item });
                    ShowWaitForm();
                }
                return;
            }

            string status = item.Status ?? "";
            // For non-connection errors, an empty status or one equal to any of the three standard
            // error texts opens the FAQ page instead of a dialog; a null status counts as empty.
            if (!connectionError &&
                (string.IsNullOrEmpty(status) ||
                 status == (string)GetNoVideoToDownloadText() ||
                 status == (string)GetDownloadingErrorText() ||
                 status == (string)GetConversionErrorText()))
            {
                NetUtils.OpenUrlInBrowser(faqUrl);
                return;
            }

            string linkText = (string)GetContactToSupportText();
            // The dialog shows the stored error message, falling back to the status when the
            // message is empty. Connection errors get the variant without the support link.
            string text = string.IsNullOrEmpty(errorMessage) ? status : errorMessage;
            DialogResult dlgResult;
            if (connectionError)
                dlgResult = linkedMessageBox.Show(GetMessageCaption(), text, true);
            else
                dlgResult = linkedMessageBox.Show(GetMessageCaption(), text, linkText, faqUrl);

            // Code 2005 always opens the settings on the Output tab; code 10003 does so only when
            // the dialog returns OK.
            if (errorCode == 2005 || (errorCode == 10003 && dlgResult == DialogResult.OK))
            {
                GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Output);
                LoadSettings(this, null);
            }
        }
    }
}
