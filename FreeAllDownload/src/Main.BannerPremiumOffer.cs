/*
 * Code for the main download form that marks list items as failed or downloaded, applies the
 * quality preset to an item, opens the output folder, and saves a few settings to the registry. It
 * also drives a web banner and a premium-offer dialog. webBanner, hideTimer, animationTimer and
 * the download list height are shared by the banner handlers: OnBannerReady shrinks the list by
 * the banner height, and OnBannerClosed gives that height back when the form is activated.
 * InitializeBanner has to run before showBanner can show anything, because showBanner returns
 * while webBanner is null. ResolveOutputFolder and ApplyVideoPresetInformation both read the
 * currently selected preset.
 */
using System;
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.CompilerServices;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.AppFx.WinAPI;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

using FreeAllDownload.Properties;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Calls from worker threads are re-posted to the UI thread through Invoke, and the method
        /// then re-enters itself there. The item's LastError and the message, or the default error
        /// text when the message is null or empty, are forwarded before the state becomes Failed.
        /// UserData must be a DliItemInfo, otherwise the cast yields null and reading LastError
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FailItem(DliItem item, string message)
        {
            if (InvokeRequired)
            {
                Invoke(new DliErrorHandler(FailItem), new object[] { item, message });
                return;
            }

            ForwardNativeCall(
                item,
                (item.UserData as DliItemInfo).LastError,
                string.IsNullOrEmpty(message) ? GetDownloadingErrorText() : message
            );

            item.State = DliItem.ItemState.Failed;
        }

        /// <summary>
        /// Stores the given date on the item's DliItemInfo, which must be present in UserData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDownloadDate(DliItem item, DateTime date)
        {
            (item.UserData as DliItemInfo).DownloadDate = date;
        }

        /// <summary>
        /// Stamps the item with the current local time and shows that time as its status, formatted
        /// as two-digit month and day, four-digit year and 24-hour clock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MarkDownloaded(DliItem item)
        {
            (item.UserData as DliItemInfo).DownloadDate = DateTime.Now;
            item.Status = (item.UserData as DliItemInfo).DownloadDate.ToString("MM/dd/yyyy HH:mm:ss");
        }

        /// <summary>
        /// Reads the desired-quality preset id and the PreferMP4 flag from the provider, then lets
        /// the helper choose the item's output file for that preset from presetCollection2.
        /// </summary>
        private void StartDownload(DliItem item)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("ApplyItemPresetAndFormat()");

            int nPresetID = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());

            DownloadUtilities.SetItemFileToUsePresetFor(presetCollection2.Presets, nPresetID, item, GetProvider().getBool(PropertyNames.PreferMP4.ToString()));
        }

        private void OpenOutputFolder()
        {
            if (Log.IsDebugEnabled)
                Log.Debug("BrowseForVideoFolder()");
        
            // With exactly one row selected, this opens that item's folder through the click
            // handler instead of the configured output folder.
            if (downloadList.SelectedItems.Count == 1)
            {
                OnOpenFolderClicked(null, null);
                return;
            }

            try
            {
                // Creating the folder first means a fresh setting still opens. Any failure while
                // creating or opening it is swallowed by the empty catch.
                FileUtils.CreateFolder(GetProvider().getString(Defs.PN.OutputFolder.ToString()));

                if (Directory.Exists(GetProvider().getString(Defs.PN.OutputFolder.ToString())))
                {
                    ProcessStartInfo psi = new ProcessStartInfo(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
                    Process.Start(psi);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The registry values are read with a default of 1, and any value above zero counts as
        /// true. Each one is written back only when it differs from the provider value. After the
        /// proxy settings and the base values are saved, the unexpected-termination flag is reset
        /// to 0 as the final step.
        /// </summary>
        protected override void WriteProviderValues()
        {
            bool bUseCookies = AlnoZa.Utils.Regedit.ReadInt(
                false,
                Programs.DVS_REG_ROOT + Programs.ID.FreeStudio.ToString(),
                Defs.CommonPN.UseCookies.ToString(),
                1) > 0
            ;

            bool bParseDMPlaylists = AlnoZa.Utils.Regedit.ReadInt(
                false,
                Programs.DVS_REG_ROOT + Programs.ID.FreeStudio.ToString(),
                Main.PropertyNames.ParseDMPlaylists.ToString(),
                1) > 0
            ;

            // The provider falls back to true when it has no value, which matches the registry
            // default of 1.
            bool bUseCookiesNow = GetProvider().get<bool>(Defs.CommonPN.UseCookies.ToString(), true);

            if (bUseCookies != bUseCookiesNow)
            {
                Regedit.WriteValue(
                    false,
                    Programs.GetRegKey(Programs.ID.FreeStudio),
                    Defs.CommonPN.UseCookies.ToString(), 
                    bUseCookiesNow ? 1 : 0
                );
            }

            bool bParseDMPlaylistsNow = GetProvider().get<bool>(Main.PropertyNames.ParseDMPlaylists.ToString(), true);

            if (bParseDMPlaylists != bParseDMPlaylistsNow)
            {
                Regedit.WriteValue(
                    false,
                    Programs.GetRegKey(Programs.ID.FreeStudio),
                    Main.PropertyNames.ParseDMPlaylists.ToString(), 
                    bParseDMPlaylistsNow ? 1 : 0
                );
            }

            WriteProxySettingsToRegistry();

            base.WriteProviderValues();

            Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.PN.ProgramTerminatedUnexpectedly.ToString(), 0);
        }

        /// <summary>
        /// Creates the banner hidden as a child of this form, with a regular-style copy of the form
        /// font, and wires its click, close, ready, page-load and navigation events.
        /// </summary>
        private void InitializeBanner()
        {
            webBanner = new WebBanner(Log);

            webBanner.Parent = this;
            webBanner.Visible = false;

            webBanner.Font = new Font(Font, FontStyle.Regular);

            webBanner.onLinkClicked += new EventHandler<LinkLabelLinkClickedEventArgs>(OnLinkClicked2);
            webBanner.onCloseBanner += new EventHandler<EventArgs>(OnBannerClosed);
            webBanner.onBannerReady += new EventHandler<EventArgs>(OnBannerReady);

            webBanner.onPageLoaded += new VoidStringDelegate(OnPageLoaded);
            webBanner.onBlackLinkNavigation += OnBannerNavigated;
        }

        /// <summary>
        /// Stopping the hide timer before the relayout and starting it again afterwards makes the
        /// hide countdown begin anew after each navigation.
        /// </summary>
        void OnBannerNavigated()
        {
            hideTimer.Stop();

            UpdateBannerLayout(true, false);

            hideTimer.Start();
        }

        /// <summary>
        /// string.Equals compares ordinally and case-sensitively, so any difference from
        /// currentPageUrl, including case, is reported as an ads error.
        /// </summary>
        private void OnPageLoaded(string strUrl)
        {
            if (!string.Equals(strUrl, currentPageUrl))
                ReportAdsShowError(StringTable.Get(9554));
        }

        /// <summary>
        /// Shows the native premium dialog, owned by this window and in the current UI language.
        /// Only results 4 and 5 lead to opening the store page.
        /// </summary>
        private void ShowPremiumOffer(bool showOnlyLearnMore = false)
        {
            string langCode = Thread.CurrentThread.CurrentUICulture.Name;
            int res = -1;

            try
            {
                res = dlforms.showPremiumOfferForm(
                    (uint)Handle.ToInt32(),
                    LocaleUtils.csharpLangToQtLang(langCode)
                );
            }
            catch(Exception e)
            {
                throw e;
            }
            
            if (res == 4 || res == 5)
            {
                // The prefix is stripped from the formatted store URL and added again, so the
                // result carries it exactly once before the table-string replacement is applied.
                string sUrl = DvsUrls.kHttpPrefix + LocaleUtils.FormatDvsStringWithCultureID(DvsUrls.StoreUrl, false, 0, false).Replace(DvsUrls.kHttpPrefix, "").Replace(StringTable.Get(9566), StringTable.Get(9574));

                if (showOnlyLearnMore)
                    sUrl = sUrl + StringTable.Get(9580);

                try
                {
                    ProcessStartInfo psi = new ProcessStartInfo(sUrl);

                    psi.WindowStyle = ProcessWindowStyle.Maximized;
                    Process p = Process.Start(psi);

                    // The analytics event is sent only in learn-more mode, and only when
                    // Process.Start did not throw, because launch errors are swallowed.
                    if (showOnlyLearnMore)
                    {
                        sendDvsAnalyticsEvent(
                            new List<string>()
                            {
                                "LearnMoreClick",
                                "MainFormSubscriptionBlackLinkDialogue",
                                StringTable.Get(9634)
                            }
                        );
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Places the banner directly above the header, with its bottom edge on the header's top.
        /// For example, header Y 120 and banner height 60 give a banner Y of 60, and the list loses
        /// 60 pixels of height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnBannerReady(object sender, EventArgs e)
        {
            webBanner.Location = new Point(0, headerLabel.Location.Y - webBanner.Height);
            downloadList.Height -= webBanner.Height;
        }

        private void OnBannerClosed(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler<EventArgs>(OnBannerClosed), new object[] { sender, e});

                return;
            }

            // When the form is not activated, the animation timer starts with Tag 0, and the
            // method returns without restoring the list height or relaying out.
            if (m_bActivated)
            {
                hideTimer.Stop();
            }
            else {
                animationTimer.Tag = 0;
                animationTimer.Start();
                return;
            }

            downloadList.Height += webBanner.Height;

            LayoutControls2();
        }

        private void OnLinkClicked2(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenStorePage(sender, null);
        }

        /// <summary>
        /// Marshals to the UI thread, then does nothing if the banner is missing, already visible
        /// or has no link. This keeps repeated calls from showing it twice or shrinking the layout
        /// again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void showBanner(AdsHelper.CommonAdsUrl lnk, int delayInMs = 100)
        {
            if (InvokeRequired)
            {
                Invoke(new AdShownHandler(showBanner), new object[] { lnk, delayInMs });
                return;
            }

            if ((null == webBanner) || webBanner.Visible)
            {
                return;
            }

            if (null == lnk)
            {
                return;
            }

            // The link text is the localized currency string, a space, then SUBSCRIPTION_PRICE.
            webBanner.LinkText = GetLocalizedDollarString() + " " + SUBSCRIPTION_PRICE;

            webBanner.Parent = this;
            webBanner.Visible = true;

            webBanner.showBanner(lnk, delayInMs, 0);
            hideTimer.Start();

            LayoutControls2();
        }

        /// <summary>
        /// Null or empty input comes back unchanged. Otherwise a trailing table string is ensured.
        /// </summary>
        private string ResolveOutputFolder(string strFolder)
        {
            if (string.IsNullOrEmpty(strFolder))
                return strFolder;

            if (!strFolder.EndsWith(StringTable.Get(9658)))
                strFolder = strFolder + StringTable.Get(9664);

            // For an audio-only preset outside the "downloads" category, compared
            // case-insensitively, a folder equal to My Videos is swapped for the My Music path.
            if (
                GetSelectedPreset() != null &&
                !string.Equals(GetSelectedPreset().Category.ToLower(), "downloads") &&
                GetSelectedPreset().IsAudioOnly() &&
                IsSamePath(
                    FileUtils.GetMyVideoFolderPath(),
                    strFolder
                )
            )
            {
                return FileUtils.GetMyMusicFolderPath();
            }
            
            return strFolder;
        }

        /// <summary>
        /// Without a selected preset nothing happens. Otherwise the audio settings are pushed to
        /// the converter before the video settings, and both are logged.
        /// </summary>
        private void ApplyVideoPresetInformation()
        {
            if (Log.IsTraceEnabled)
                Log.Trace(StringTable.Get(9680));

            if (GetSelectedPreset() == null)
                return;

            MediaConverter.setAudioPreset(GetSelectedPreset().AudioFormat, GetSelectedPreset().AudioBitrate, GetSelectedPreset().AudioSampleRate, GetSelectedPreset().AudioChannels);

            MediaConverter.setVideoPreset(GetSelectedPreset().VideoCodec, GetSelectedPreset().Container, GetSelectedPreset().VideoFrameRate, GetSelectedPreset().VideoBitrate, GetSelectedPreset().VideoWidth, GetSelectedPreset().VideoHeight, true);

            Log.Debug(string.Format(StringTable.Get(9728), GetSelectedPreset().AudioFormat, GetSelectedPreset().AudioBitrate, GetSelectedPreset().AudioSampleRate, GetSelectedPreset().AudioChannels));

            Log.Debug(string.Format(StringTable.Get(9926), GetSelectedPreset().VideoCodec, GetSelectedPreset().Container, GetSelectedPreset().VideoFrameRate, GetSelectedPreset().VideoBitrate));

            if (Log.IsTraceEnabled)
                Log.Trace(StringTable.Get(10112));
        }
    }
}
