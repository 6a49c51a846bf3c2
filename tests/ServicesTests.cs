/*
 * Each test starts the main window through MainHarness and drives it the way the program does, by
 * clicking menu items or calling its handlers by name, with DialogCatcher recording and answering
 * the windows that open. Results are read back from settings, the data folder's log.txt, the
 * statistics counters, the download list and private fields reached by reflection. Tests that call
 * MainHarness.Run twice on one data folder rely on settings saved by the first start being read by
 * the second start's Init. Downloads are served by a LocalServer from a folder of files made by
 * TestEnvironment.MakeMedia.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.SlibPinv;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// The jobs that reach outside services and the system (licence server, ads, statistics,
    /// update server, browser, troubleshooter, clipboard, shutdown, sleep, a second start), each
    /// run through Main as the program joins them, against the stand-ins of stubs/.
    /// </summary>
    public class ServicesTests
    {
        /// <summary>
        /// Reads a field by name from the form's runtime type, private fields included. A wrong
        /// name makes GetField return null, so the test fails with a NullReferenceException rather
        /// than an assertion message.
        /// </summary>
        private static T FormField<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        private static string LogText(MainHarness h)
        {
            // The log lives in the harness's data folder. An empty string stands for "no log yet",
            // so Contains and DoesNotContain checks still work before anything is written.
            string path = Path.Combine(h.DataFolder, "log.txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>The counters the statistics stand-in keeps for what the program reported.</summary>
        private static Dictionary<string, long> Reported(MainHarness h)
        {
            // With statistics off Init creates no manager and the field is null, which gives an
            // empty result. Otherwise the private counters dictionary is copied, so the snapshot
            // does not change with later reports.
            StatMgr stats = h.Field<StatMgr>("statManager");
            return stats == null ? new Dictionary<string, long>()
                : new Dictionary<string, long>((Dictionary<string, long>)typeof(StatMgr).GetField("counters", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stats));
        }

        /// <summary>Pastes the URL, waits for it to be detected, downloads it and waits for the end.</summary>
        private static DliItem Download(MainHarness h, string url, string output)
        {
            // The output folder is set before pasting, so the download writes into the test's own
            // folder.
            h.Settings.set(Defs.PN.OutputFolder.ToString(), output);
            h.Paste(url);
            // The item must first reach Ready (detection done) within 20 s. It is matched by URL
            // because the list may hold other items.
            DliItem item = h.WaitForItem(i => i.Url == url && i.State == DliItem.ItemState.Ready, 20000);
            Assert.True(item != null, "not ready");
            // Starts the download by hand; the test does not wait for any automatic start.
            h.Call("ProcessDownloads", item);
            // Matches by reference, so only this item's completion counts. The failure message
            // includes its last state.
            Assert.True(h.WaitForItem(i => i == item && i.State == DliItem.ItemState.Completed, 60000) != null, "not completed: " + item.State);
            return item;
        }

        [Fact]
        public void ServiceMenuItemsOpenTheirDialogOrResultWithoutAThrow()
        {
            // All service items are clicked within one start, one after another, so every click
            // also checks that the window survived the clicks before it.
            MainHarness.Run(h =>
            {
                // Menu item field -> the window it opens (null: none, its result is a browser
                // page, a tool or a log line).
                var items = new[]
                {
                    Tuple.Create("forumMenuItem", "OptionsForm"),          // premium options
                    Tuple.Create("restoreMenuItem", "Troubleshooter"),     // troubleshooter
                    Tuple.Create("minimizeMenuItem", "MessageBoxForm"),    // check for updates: no connection
                    Tuple.Create("activationMenuItem", (string)null),      // store page
                    Tuple.Create("pasteLinkMenuItem", (string)null),       // company site
                    Tuple.Create("viewMenuItem", (string)null),            // guides
                    Tuple.Create("fullScreenMenuItem", (string)null),      // support
                    Tuple.Create("manualMenuItem", (string)null),          // forum
                    Tuple.Create("downloadAllMenuItem", (string)null),     // home page
                    Tuple.Create("registerMenuItem", (string)null),        // log report
                    Tuple.Create("hideMenuItem", (string)null),            // system report
                };
                // Each click gets a fresh catcher named after its menu field, so the windows seen
                // are only that click's.
                foreach (var item in items)
                {
                    ToolStripMenuItem menuItem = h.Field<ToolStripMenuItem>(item.Item1);
                    List<string> seen;
                    using (var catcher = new DialogCatcher(h.Main, item.Item1))
                    {
                        // A modal loop under Mono puts back its own context (see MainHarness).
                        System.Threading.SynchronizationContext.SetSynchronizationContext(new UiContext(h.Main));
                        menuItem.PerformClick();
                        // The update check answers from a worker: its box may come a moment later.
                        catcher.WaitSeen(item.Item2 == null ? int.MaxValue : 1, item.Item2 == null ? 1000 : 20000);
                        // Seen is taken before the catcher is disposed.
                        seen = catcher.Seen;
                    }
                    if (item.Item2 == null)
                    {
                        Assert.True(seen.Count == 0, item.Item1 + ": " + string.Join("; ", seen));
                    }
                    else
                    {
                        // Entries begin with the window's type name and a colon, so the prefix
                        // check names exactly which window opened.
                        Assert.True(seen.Count == 1 && seen[0].StartsWith(item.Item2 + ":"), item.Item1 + ": " + string.Join("; ", seen));
                    }
                }
                // The programs menu lists only sister programs found on disk: none here.
                ToolStripMenuItem programs = h.Field<ToolStripMenuItem>("programsMenu");
                foreach (ToolStripItem entry in programs.DropDownItems)
                {
                    // An entry whose Tag is a path ending in .exe would be a program launcher.
                    // None may appear when no sister program is installed.
                    Assert.False(entry.Tag is string && ((string)entry.Tag).EndsWith(".exe"), entry.Text);
                }
                // None of the clicks above may have closed or hidden the main window.
                Assert.True(h.Main.Visible);
            });
        }

        [Fact]
        public void RefusedActivationFromOptionsShowsTheRefusalAndKeepsTheLimits()
        {
            MainHarness.Run(h =>
            {
                bool clicked = false;
                // The callback is called repeatedly for each open window with a call count n.
                // Returning true lets the window close, and false keeps it open for the next call.
                // Windows other than OptionsForm close at once.
                List<string> seen = DialogCatcher.Run(h.Main, () => h.Call("ShowPremiumOptions", h.Main, EventArgs.Empty), "activation", (form, n) =>
                {
                    if (!(form is OptionsForm))
                    {
                        return true;
                    }
                    Button activate = FormField<Button>(form, "activateButton");
                    if (!clicked)
                    {
                        // As the user does: the page with the key box, a key, Activate.
                        for (Control c = activate.Parent; c != null; c = c.Parent)
                        {
                            if (c is TabPage && c.Parent is TabControl)
                            {
                                ((TabControl)c.Parent).SelectedTab = (TabPage)c;
                            }
                        }
                        // The key is typed into the field named customFolderTextBox, the box that
                        // sits with the Activate button.
                        FormField<TextBox>(form, "customFolderTextBox").Text = "ABCD-1234-EFGH-5678";
                        // The click starts the attempt, and the form stays open until it ends.
                        activate.PerformClick();
                        clicked = true;
                        return false;
                    }
                    // Closed once the attempt has ended (the button is enabled again).
                    return activate.Enabled || n > 150;
                });

                Assert.True(clicked);
                // The program's own result text for the licence server's refusal.
                Assert.Contains(seen, s => s.StartsWith("MessageBoxForm:") && s.Contains(SubscriptionHelper.GetRegistrationResultString(SubscriptionHelper.kErrActivationRefused)));
                // Ties that text to the fixed wrong-key message, so a change in the mapping shows
                // up here.
                Assert.Equal(CommonData.WrongActivationKey, SubscriptionHelper.GetRegistrationResultString(SubscriptionHelper.kErrActivationRefused));

                // Nothing is activated and every limit stays.
                Assert.False(h.Field<bool>("m_bActivated"));
                Assert.False(h.Settings.getBool(Defs.PN.IsActivated.ToString()));
                // Without activation there is one download slot.
                Assert.Equal(1, (int)h.Call("GetDownloadSlotCount"));
                Assert.Equal(Main.DEFAULT_NR_OF_CONNECTIONS, h.Field<int>("defaultConnections"));
                // A refused activation must not write the subscription file in the AppData folder.
                Assert.False(File.Exists(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData) + SubscriptionHelper.NewSubscriptionFileName));
                // The menu state is only refreshed by this handler, so it is called before the
                // activation item is checked.
                h.Call("UpdateMenuState", h.Main, EventArgs.Empty);
                Assert.True(h.Field<ToolStripMenuItem>("activationMenuItem").Enabled);
                Assert.False(h.Field<ToolStripMenuItem>("activationMenuItem").Checked);
            });
        }

        [Fact]
        public void ActivationAskedOffTheUiThreadGivesTheServersAnswer()
        {
            // OptionsForm runs the activation on a worker thread; Main re-runs it on its own
            // thread and must hand the licence server's answer back, not null.
            MainHarness.Run(h =>
            {
                ActivationResult result = null;
                // Runs the activation on a thread that is not the UI thread, so Main has to hand
                // the call over to its own thread. WaitFor pumps messages meanwhile, so the UI
                // thread can run that call.
                var worker = new System.Threading.Thread(() =>
                    result = (ActivationResult)h.Call("ActivateSubscription", new ActivationData("KEY", "1", "", "", "YOUR_PRODUCT_ID", "", "")));
                worker.Start();
                TestEnvironment.WaitFor(() => !worker.IsAlive, 20000);
                Assert.NotNull(result);
                Assert.Equal(SubscriptionHelper.kErrActivationRefused, result.ErrorCode);
                Assert.False(h.Field<bool>("m_bActivated"));
            });
        }

        [Fact]
        public void UpdateCheckWithNoAnswerTakesTheNoConnectionPath()
        {
            MainHarness.Run(h =>
            {
                // The checker is read after the check, so its Result and LastErrorCode describe
                // this attempt.
                UpdateChecker checker = h.Field<UpdateChecker>("updateChecker");
                List<string> seen;
                using (var catcher = new DialogCatcher(h.Main, "update"))
                {
                    h.Call("CheckForUpdates", h.Main, EventArgs.Empty);
                    // The answer comes from a worker, so the box may appear a moment after the
                    // call returns.
                    catcher.WaitSeen(1, 20000);
                    seen = catcher.Seen;
                }
                Assert.Equal(UpdateCheckResult.NoConnection, checker.Result);
                // A nonzero error code is required because the message below is formatted with it.
                Assert.NotEqual(0, checker.LastErrorCode);
                // The program's own "no connection" box: its caption and message.
                string shown = Assert.Single(seen);
                // The entry holds the caption before the message, so the caption is checked as the
                // prefix.
                Assert.StartsWith("MessageBoxForm: " + CommonData.ConnectionError, shown);
                Assert.Contains(string.Format(CommonData.UpdateCheckFailed, checker.LastErrorCode), shown);
            });
        }

        [Fact]
        public void StatisticsAreReportedOnlyWhenCollectStatisticsIsOn()
        {
            // The media folder, server and data folder are shared by both starts. Only the output
            // folders are new each time.
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "stats.mp4");
            string data = TestEnvironment.NewFolder("data");
            using (var server = new LocalServer(www))
            {
                // Off (the default): no statistics manager, nothing reported.
                MainHarness.Run(h =>
                {
                    Assert.False(h.Settings.getBool(Main.PropertyNames.CollectStatistics.ToString()));
                    Download(h, server.BaseUrl + "stats.mp4", TestEnvironment.NewFolder("out"));
                    // Even after a full download no manager exists, because the option was off at
                    // Init.
                    Assert.Null(h.Field<StatMgr>("statManager"));
                    // Saved for the next start, since the manager is only created when Init finds
                    // the option on.
                    h.Settings.set(Main.PropertyNames.CollectStatistics.ToString(), true);
                }, data);
                // On at the next start: the added and the downloaded item are reported.
                MainHarness.Run(h =>
                {
                    Assert.True(h.Settings.getBool(Main.PropertyNames.CollectStatistics.ToString()));
                    // The query string makes this a different URL from the one downloaded at the
                    // first start.
                    Download(h, server.BaseUrl + "stats.mp4?again", TestEnvironment.NewFolder("out"));
                    Dictionary<string, long> reported = Reported(h);
                    // The key list is put in the failure message, so a missing report shows what
                    // was reported instead.
                    Assert.True(reported.ContainsKey("MediaItemAdded"), string.Join(",", reported.Keys));
                    Assert.True(reported.ContainsKey("MediaItemDownloaded"), string.Join(",", reported.Keys));
                }, data);
            }
        }

        [Fact]
        public void DetailedDownloadReportFollowsCollectStatistics()
        {
            string data = TestEnvironment.NewFolder("data");
            // The first start only turns the option on, so the second start's Init creates the
            // statistics manager.
            MainHarness.Run(h => h.Settings.set(Main.PropertyNames.CollectStatistics.ToString(), true), data);
            MainHarness.Run(h =>
            {
                Assert.NotNull(h.Field<StatMgr>("statManager"));
                // The option off (StatisticsEnabled is where Init puts it): the detailed report is dropped
                // like every other report.
                typeof(Main).GetProperty("StatisticsEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(h.Main, false);
                h.Call("reportItemDownloadedDetailed", 0, 1000L, "http://127.0.0.1/x.mp4");
                // With reporting disabled the call must leave no MediaItemDownloaded counter at
                // all.
                Assert.False(Reported(h).ContainsKey("MediaItemDownloaded"));
                typeof(Main).GetProperty("StatisticsEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(h.Main, true);
                h.Call("reportItemDownloadedDetailed", 0, 1000L, "http://127.0.0.1/x.mp4");
                // Exactly 1 proves the call made while disabled added nothing and the enabled call
                // counted once.
                Assert.Equal(1, Reported(h)["MediaItemDownloaded"]);
            }, data);
        }

        [Fact]
        public void NoAdsAreFetchedAndTheBannerStaysHidden()
        {
            MainHarness.Run(h =>
            {
                Control banner = h.Field<Control>("webBanner");
                int listHeight = h.List.Height;
                // The ads service was asked at start and gave nothing.
                TestEnvironment.WaitFor(() => AdsHelper.LastError != null, 10000);
                Assert.NotNull(AdsHelper.LastError);
                // With no ads fetched there is no banner link to pick.
                Assert.Null(AdsHelper.getRandomBannerLink());
                // The banner's rotation tick goes on without showing anything.
                List<string> seen = DialogCatcher.Run(h.Main, () => h.Call("OnBannerTick", h.Main, EventArgs.Empty));
                Assert.Empty(seen);
                Assert.False(banner.Visible);
                // The list keeps its height, so no room was made for the hidden banner.
                Assert.Equal(listHeight, h.List.Height);
            });
        }

        [Fact]
        public void PremiumOfferOpensOnItsTimerAndClosingItChangesNothing()
        {
            MainHarness.Run(h =>
            {
                System.Windows.Forms.Timer timer = h.Field<System.Windows.Forms.Timer>("animationTimer");
                timer.Tag = 0;
                // The tick handler is called directly with the timer as sender instead of waiting
                // for the timer to fire.
                List<string> seen = DialogCatcher.Run(h.Main, () => h.Call("OnAnimationTimerTick", timer, EventArgs.Empty), "premium");
                Assert.Single(seen);
                // The handler stops the timer once the offer has been shown, so it does not open
                // again.
                Assert.False(timer.Enabled);
                // Closing the offer leaves the program unactivated.
                Assert.False(h.Field<bool>("m_bActivated"));
                Assert.True(h.Main.Visible);
            });
        }

        [Fact]
        public void LinksOffThisMachineAreNotOpened()
        {
            MainHarness.Run(h =>
            {
                // The home page is a fixed outside address: refused, and the program logs its own
                // "can't open link".
                h.Call("OpenHomePage", h.Main, EventArgs.Empty);
                // The log is read again after each call, because LogText returns a fresh copy
                // every time.
                string log = LogText(h);
                Assert.Contains("Not opened, not on this machine: https://www.product.example/", log);
                Assert.Contains("AccessFeaturesURL=https://www.product.example/: can't open link", log);
                // The support page hangs off the service root on this machine: not refused.
                h.Call("OnSiteLinkClicked", h.Main, null);
                // Only the refusal line for the service root must be absent; other log lines may
                // appear.
                Assert.DoesNotContain("Not opened, not on this machine: " + DvsUrls.CompanyWwwRoot, LogText(h));
            });
        }

        [Fact]
        public void TroubleshooterSavesTheProxyAndTheProgramTakesItUp()
        {
            MainHarness.Run(h =>
            {
                List<string> seen = DialogCatcher.Run(h.Main, () => h.Call("OnTroubleshootClick", h.Main, EventArgs.Empty), "troubleshooter", (form, n) =>
                {
                    if (!(form is AlnoZa.Troubleshooter.Troubleshooter))
                    {
                        return true;
                    }
                    // No proxy chosen, then Save.
                    FormField<ComboBox>(form, "proxyTypeCombo").SelectedIndex = (int)NetUtils.ProxyConfiguration.NoProxy;
                    ((Button)form.AcceptButton).PerformClick();
                    return false;
                });
                Assert.StartsWith("Troubleshooter:", Assert.Single(seen));
                Assert.Equal((int)NetUtils.ProxyConfiguration.NoProxy, h.Settings.getInt(Defs.CommonPN.UseProxy.ToString()));
                // The registry default of -1 means a 0 read here was actually written under the
                // shared key.
                Assert.Equal(0, Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseProxy.ToString(), -1));
                // With no proxy configured the program gives no web proxy.
                Assert.Null(h.Call("GetWebProxy"));
            });
        }

        [Fact]
        public void UrlCopiedToTheClipboardIsAddedOnlyWithAutoPaste()
        {
            MainHarness.Run(h =>
            {
                string off = "http://127.0.0.1:9/clipboard-off.mp4";
                string on = "http://127.0.0.1:9/clipboard-on.mp4";
                h.Settings.set(Defs.PN.AutoPasteUrl.ToString(), false);
                Clipboard.SetText(off);
                // With auto-paste off, 3 s pass and the copied URL must not appear in the list.
                Assert.Null(h.WaitForItem(i => i.Url == off, 3000));
                h.Settings.set(Defs.PN.AutoPasteUrl.ToString(), true);
                Clipboard.SetText(on);
                // The clipboard is released even when the assertion fails, because ownership would
                // outlive this test's window.
                try
                {
                    Assert.NotNull(h.WaitForItem(i => i.Url == on, 10000));
                }
                finally
                {
                    ReleaseClipboard();
                }
            });
        }

        /// <summary>
        /// Direct Xlib calls, used only by ReleaseClipboard.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libX11")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [System.Runtime.InteropServices.DllImport("libX11")]
        private static extern int XSetSelectionOwner(IntPtr display, IntPtr selection, IntPtr owner, IntPtr time);

        [System.Runtime.InteropServices.DllImport("libX11")]
        private static extern int XFlush(IntPtr display);

        /// <summary>
        /// Gives up this process's ownership of the X clipboard. Once the test's window thread
        /// has ended nothing here answers clipboard requests, and the programs later tests start
        /// on the same display would wait on every clipboard read.
        /// </summary>
        private static void ReleaseClipboard()
        {
            // Mono's X11 backend type is looked up by name. When it or its display field is absent
            // there is nothing to release, and the method returns.
            Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            FieldInfo field = x11 == null ? null : x11.GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (field == null)
            {
                return;
            }
            IntPtr display = (IntPtr)field.GetValue(null);
            // Setting the CLIPBOARD selection's owner to None at CurrentTime (both zero) gives up
            // ownership. XFlush sends the request to the server at once.
            XSetSelectionOwner(display, XInternAtom(display, "CLIPBOARD", false), IntPtr.Zero, IntPtr.Zero);
            XFlush(display);
        }

        [Fact]
        public void SecondStartsCommandLineArrivingByCopyDataIsLoaded()
        {
            MainHarness.Run(h =>
            {
                // What a second start sends (StartupHelper.Main): every argument followed by the
                // separator, as WM_COPYDATA through the WinApi stand-in.
                string url = "http://127.0.0.1:9/second-start.mp4";
                // The separator comes from the program's string table, the same one the second
                // start uses to join its arguments.
                string separator = StringTable.StringTable.GetString(48074);
                string commandLine = "FreeAllDownload.exe" + separator + url + separator;
                var copyData = new WinApi.COPYDATASTRUCT();
                copyData.dwData = (IntPtr)100;
                copyData.lpData = commandLine;
                // The byte count uses the default encoding plus one byte for the terminating zero.
                copyData.cbData = Encoding.Default.GetBytes(commandLine).Length + 1;
                // SendMessage is synchronous, and the URL is then awaited in the list for up to 10
                // s.
                WinApi.SendMessage(h.Main.Handle, 0x004A, 0, ref copyData);
                Assert.NotNull(h.WaitForItem(i => i.Url == url, 10000));
            });
        }

        [Fact]
        public void ShutDownWhenDoneWarnsAsksForTheShutdownAndKeepsTheSystemAwakeMeanwhile()
        {
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "last.mp4");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    // Shutdown-when-done is turned on before the download starts, so finishing the
                    // last item triggers it.
                    h.Settings.set(Defs.PN.ShutDown.ToString(), true);
                    bool warned = false;
                    // The warning is answered with OK and kept for the next step; any other window
                    // is let close.
                    using (new DialogCatcher(h.Main, "shutdown", (form, n) =>
                    {
                        if (form is AlnoZa.DialogForms.ShutDownWarningForm)
                        {
                            warned = true;
                            form.DialogResult = DialogResult.OK;
                            return false;
                        }
                        return true;
                    }))
                    {
                        h.Settings.set(Defs.PN.OutputFolder.ToString(), TestEnvironment.NewFolder("out"));
                        string url = server.BaseUrl + "last.mp4";
                        h.Paste(url);
                        DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
                        Assert.NotNull(item);
                        h.Call("ProcessDownloads", item);
                        // Waits until the warning was seen and the main window has hidden itself
                        // as the program ends.
                        TestEnvironment.WaitFor(() => warned && !h.Main.Visible, 60000);
                    }
                    Assert.True(warned);
                    string log = LogText(h);
                    int awake = log.IndexOf("DeactivateSystemSleep");
                    int shutdown = log.IndexOf("Shutdown requested");
                    // Sleep must be blocked before the shutdown is requested.
                    Assert.True(awake >= 0 && shutdown > awake, "sleep " + awake + ", shutdown " + shutdown);
                    // The search starts past the DeactivateSystemSleep entry, so the match shows
                    // sleep being allowed again afterwards.
                    Assert.True(log.IndexOf("ActivateSystemSleep", awake + 2) > awake);
                    // The program ends after asking for the shutdown.
                    Assert.False(h.Main.Visible);
                });
            }
        }
    }
}
