/*
 * Handles the main window's closing, culture-switch and startup hooks. On close it saves the
 * window height and asks the user to confirm. It may then hide to the tray instead of closing;
 * otherwise it removes item files, clears an unremembered proxy password and stops downloads.
 * BeforeSetCulture resets the window and raises isCultureSet, and SetCulture rebuilds titles,
 * menus, layout and banner before lowering that flag. Localized strings come from a common
 * resource set first, then from a YouTube resource set.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            PrepareForClosing();
            // Taking and releasing this lock makes closing wait until any other holder of
            // lastFilter lets go.
            lock (lastFilter)
            {
            }
            // The width part is always written as zeros; only the current height is kept.
            GetProvider().set(Defs.PN.FormSize.ToString(), "0x0/" + Height.ToString());
            if (Log.IsDebugEnabled)
                Log.Debug("OnFormClosing(Close)");
            // This is a default; the confirmation and tray branches below overwrite it.
            e.Cancel = MinimizeToTray;
            // A declined confirmation cancels the close even when tray mode is off.
            if (!ConfirmExit())
            {
                e.Cancel = true;
                return;
            }
            // Execution returns from this block, so the steps below run only when the form really
            // closes.
            if (MinimizeToTray)
            {
                // Cancelling and hiding skips StopDownloads, so downloads are not stopped here.
                e.Cancel = true;
                Hide();
                return;
            }
            hideTimer.Stop();
            Cursor = Cursors.WaitCursor;
            foreach (DliItem item in downloadList.Items)
            {
                // The setting is read once per item; with SaveCover off, three items mean three
                // cleanup calls.
                if (!GetProvider().getBool(PropertyNames.SaveCover.ToString()))
                    DownloadHelpers.DownloadUtilities.CleanupItemFiles(item);
            }
            // An unremembered proxy password is blanked in the stored settings before exit.
            if (!bRememberPasswd)
                GetProvider().set(Defs.PN.ProxyPassword.ToString(), "");
            base.OnFormClosing(sender, e);
            StopDownloads();
            Cursor = Cursors.Default;
            if (Log.IsDebugEnabled)
                Log.Debug("OnFormClosing(return)");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeSetCulture()
        {
            // The window goes back to normal state and default height, and isCultureSet stays
            // raised until SetCulture clears it.
            WindowState = FormWindowState.Normal;
            Height = DefaultHeight;
            isCultureSet = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetCulture(string culture)
        {
            if (Log.IsInfoEnabled)
                Log.Info("C# - SetCulture(" + culture);
            // The title is rebuilt for the new culture, with " (activated)" appended when
            // m_bActivated is set.
            Text = getAppTitleWithVersion();
            if (m_bActivated)
                Text = Text + " (activated)";
            BuildPresetsMenu();
            CreateOptionsMenu();
            appExtender.DoAction(Defs.ACT.OnCultureChanged, this, null, null, null);
            refreshLayout(getInstallHelper().IsRunning);
            InitHighDpi();
            // Adjust runs only if Init actually left the state initialized; otherwise it is
            // skipped.
            if (!currentState.Initialized)
                currentState.Init(this);
            if (currentState.Initialized)
                currentState.Adjust(themeLoader.IsBorderless, true);
            if (webBanner != null && webBanner.Visible)
            {
                // The banner sits with its bottom edge on headerLabel.Top, so a 40-pixel banner
                // over a header at 120 goes to y 80, and the list shrinks by those 40 pixels.
                webBanner.Location = new Point(0, headerLabel.Top - webBanner.Height);
                // SUBSCRIPTION_PRICE fills the template's first placeholder.
                webBanner.LinkText = string.Format((string)GetBuyJustForTemplate(), SUBSCRIPTION_PRICE);
                downloadList.Height -= webBanner.Height;
            }
            UpdateEmptyState();
            // The stop button shows only while the start button is hidden and the form is visible.
            stopButton.Visible = !startButton.Visible && Visible;
            LayoutControls();
            if (startupControl.Visible)
                startupControl.OnSetCulture();
            UpdateButtons();
            // If the property is not a true value, these four menu entries are hidden.
            if (!FormattingFunctions.IsTrueValue(propman[App_TagsEditingEnabled_EN]))
            {
                deletePresetMenuItem.Visible = false;
                checkUpdateMenuItem.Visible = false;
                buyMenuItem.Visible = false;
                menuSeparator.Visible = false;
            }
            ApplyDefaultFormats();
            downloadList.OnCultureChanged(Thread.CurrentThread.CurrentUICulture.Name);
            isCultureSet = false;
            // For the Classic program only the Pinterest and clear-cache items show and the other
            // ten are hidden; for every other program this is reversed.
            bool B = Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToMP3ConverterClassic;
            pinterestMenuItem.Visible = B;
            clearCacheMenuItem.Visible = B;
            diagnosticsMenuItem.Visible = !B;
            fileExitMenuItem.Visible = !B;
            aboutMenuItem2.Visible = !B;
            generalSettingsMenuItem.Visible = !B;
            proxyMenuItem.Visible = !B;
            bilibiliMenuItem.Visible = !B;
            helpMenuItem2.Visible = !B;
            bandcampMenuItem.Visible = !B;
            clearLogMenuItem.Visible = !B;
            secondSeparator.Visible = !B;
            // DPI adjustment runs only for the Classic and DVD converter programs.
            if (B || Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToDVDConverter)
            {
                if (!currentState.Initialized)
                    currentState.Init(this);
                if (currentState.Initialized)
                    currentState.AdjustOnDpiChange(Id);
            }
            if (Log.IsInfoEnabled)
                Log.Info("SetCulture - END");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyDefaultFormats()
        {
            // For playlist items not in full download mode, if the default preset's name has a
            // non-empty localized string, every sub-item's selected format is cleared.
            Log.Debug("Main::CheckFormatsForPlaylist()");
            foreach (DliItem item in downloadList.Items)
            {
                if (item.IsMultiItem)
                {
                    DliItemInfo iteminfo = item.UserData as DliItemInfo;
                    if (iteminfo != null && !iteminfo.FullDownloadMode
                        && iteminfo.SubItems != null && iteminfo.SubItems.Count > 0)
                    {
                        Preset preset = presetCollection2.Presets[iteminfo.DefaultFormatForPlaylist];
                        ResourceManager resourceManager =
                            new ResourceManager("AlnoZa.YouTubeResources.Strings"
                                , typeof(AlnoZa.Resources.CommonData).Assembly);
                        string name = resourceManager.GetString(preset.Name);
                        if (name != null && name != "")
                        {
                            foreach (DliItem di in iteminfo.SubItems)
                                di.SelectedFormat = String.Empty;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override String GetLocalizedString(String id)
        {
            // The result is "" if a lookup throws, and null if neither resource set has the id.
            String ret = "";
            try
            {
                ResourceManager rm1 = new ResourceManager(Helper.RESOURCE_NAME, typeof(AlnoZa.Resources.CommonData).Assembly);
                ret = rm1.GetString(id);
                // The YouTube resource set is consulted only when the common set yields null or
                // empty.
                if (String.IsNullOrEmpty(ret))
                {
                    ResourceManager rm2 = new ResourceManager("AlnoZa.YouTubeResources.Strings", typeof(AlnoZa.YouTubeResources.Strings).Assembly);
                    ret = rm2.GetString(id);
                }
            }
            catch
            { }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckForPrerequisites()
        {
            // The engine check's result is discarded, so prerequisites always pass.
            Helper.isEngineFullFeatured();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void doStartupCheck()
        {
            // Proxy settings are checked and applied before credentials and the update check run.
            CheckProxy(true);
            UpdateProxySettings();
            ApplyNicoVideoCredentials();
            doStartupCheckForUpdates(true);
        }
    }
}
