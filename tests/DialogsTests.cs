/*
 * Exercises the Options, History and Statistics dialogs through the main window the way a user
 * would. Each test first arms WhenOpen, which polls the open forms on a UI timer and runs its
 * action once the dialog is visible, and then clicks the menu item; for a modal dialog the click
 * returns only after the dialog closes, so the flag WhenOpen returns is read right after. Controls
 * are reached by name through reflection (Get), and downloads are made from a local server
 * (Download, AfterDownloads). Tests of persistence pass one data folder to two harness runs to act
 * as a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// Options, History and Statistics, each opened from the main window's menu (or link) as Main
    /// creates it, driven while it is open by a timer on the UI thread, the way a user would.
    /// </summary>
    public class DialogsTests
    {
        /// <summary>
        /// Runs the action once on the first visible form of type T that matches; a modal dialog's
        /// loop keeps the timer ticking. The result tells whether the action ran.
        /// </summary>
        private static Func<bool> WhenOpen<T>(Action<T> action, Func<T, bool> match = null) where T : Form
        {
            // Set by the first tick that finds the form, and read by the function returned to the
            // caller.
            bool done = false;
            // A Windows Forms timer ticks on the UI thread, including inside a modal dialog's
            // message loop, so the action can drive the dialog while ShowDialog blocks.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The match predicate narrows a broad type, as when T is Form and only a message
                // box is wanted.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null || done)
                {
                    return;
                }
                // Stopping and marking done before the action runs means a nested message loop
                // started by the action, such as a message box, cannot make a later tick run it
                // twice.
                timer.Stop();
                done = true;
                action(form);
            };
            timer.Start();
            // Callers call this to learn whether the form ever appeared and the action ran.
            return () => done;
        }

        /// <summary>A control (field or property) of a form.</summary>
        private static T Get<T>(object form, string name)
        {
            // Walks from the runtime type through its base types with DeclaredOnly, since private
            // members of a base class are not returned when the derived type is queried.
            for (Type type = form.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;
                // At each level a field wins over a property of the same name.
                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                {
                    return (T)field.GetValue(form);
                }
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                {
                    return (T)property.GetValue(form);
                }
            }
            // When no level has the member, the test fails with the form's type name and the
            // member name.
            throw new MissingMemberException(form.GetType().Name, name);
        }

        private static string Rows(ListView names)
        {
            // Each row becomes its Tag as an int plus "+" when checked or "-" when not,
            // comma-joined in row order, so a checked row tagged 2 at the top gives a string
            // starting "2+".
            return string.Join(",", names.Items.Cast<ListViewItem>().Select(i => (int)i.Tag + (i.Checked ? "+" : "-")));
        }

        private static void OpenFromMenu(MainHarness h, string menuItem)
        {
            h.Field<ToolStripMenuItem>(menuItem).PerformClick();
        }

        /// <summary>Opens the history window from its menu item and returns it.</summary>
        private static HistoryForm OpenHistory(MainHarness h)
        {
            // An empty action: the watcher only reports that the window became visible.
            Func<bool> ran = WhenOpen<HistoryForm>(f => { });
            OpenFromMenu(h, "showHistoryMenuItem");
            // The flag is polled for up to 10 s rather than read once after the click.
            Assert.True(TestEnvironment.WaitFor(ran, 10000), "the history window did not open");
            return Application.OpenForms.OfType<HistoryForm>().Single(f => f.Visible);
        }

        private static DliItem Download(MainHarness h, string url)
        {
            h.Paste(url);
            // Matching on the URL as well keeps earlier Ready or Completed rows from ending the
            // wait.
            DliItem item = h.WaitForItem(i => i.Url == url && i.State == DliItem.ItemState.Ready, 20000);
            Assert.True(item != null, "not ready: " + url);
            h.Call("ProcessDownloads", item);
            // Comparing with the item itself stops another row's completion from ending the wait.
            Assert.True(h.WaitForItem(i => i == item && i.State == DliItem.ItemState.Completed, 60000) != null, "not completed: " + item.State);
            return item;
        }

        [Fact]
        public void OptionsOutputFolderAndNameOrderAreUsedAndSurviveARestart()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "clip.mp4");
            string chosen = TestEnvironment.NewFolder("chosen");
            string data = TestEnvironment.NewFolder("data");
            // Filled in by the dialog action and compared with what the dialog shows after the
            // restart.
            string order = null;
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    Func<bool> ran = WhenOpen<OptionsForm>(f =>
                    {
                        Get<TextBox>(f, "outputFolderBox").Text = chosen;
                        // On the file-name tab: include the download date and move it to the top.
                        Get<TabControl>(f, "optionsTabControl").SelectedTab = Get<TabPage>(f, "presetsTab");
                        // Lets the tab switch be processed before its list is read.
                        Application.DoEvents();
                        ListView names = Get<ListView>(f, "PresetListView");
                        ListViewItem date = names.Items.Cast<ListViewItem>().First(i => (OptionsForm.NamePart)i.Tag == OptionsForm.NamePart.DownloadDate);
                        date.Checked = true;
                        date.Selected = true;
                        // Each click of RemoveButton moves the selected date row one place up; the
                        // loop ends once it is the first row.
                        while (names.Items[0].Tag != date.Tag)
                        {
                            Get<Button>(f, "RemoveButton").PerformClick();
                        }
                        order = Rows(names);
                        Get<Button>(f, "okButton").PerformClick();
                    });
                    OpenFromMenu(h, "editPresetMenuItem");
                    Assert.True(ran(), "the options dialog did not open");
                    // The date row's tag reads as 2 and it is checked, so the order string starts
                    // "2+".
                    Assert.StartsWith("2+", order);
                    Assert.True(h.Settings.getBool(Defs.PN.IncludeDownloadDate.ToString()));

                    // Downloading after OK checks that the chosen output folder is the one used.
                    Download(h, server.BaseUrl + "clip.mp4");
                    string file = Assert.Single(Directory.GetFiles(chosen));
                    // The single file there is the served clip, unchanged.
                    Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(file));
                }, data);

                // A second run on the same data folder acts as a restart.
                MainHarness.Run(h =>
                {
                    Assert.Equal(chosen, h.Settings.getString(Defs.PN.OutputFolder.ToString()));
                    string shownFolder = null, shownOrder = null;
                    Func<bool> ran = WhenOpen<OptionsForm>(f =>
                    {
                        shownFolder = Get<TextBox>(f, "outputFolderBox").Text;
                        shownOrder = Rows(Get<ListView>(f, "PresetListView"));
                        Get<Button>(f, "closeButton").PerformClick();
                    });
                    OpenFromMenu(h, "editPresetMenuItem");
                    Assert.True(ran(), "the options dialog did not open after the restart");
                    Assert.Equal(chosen, shownFolder);
                    // The row order and check marks survive the restart.
                    Assert.Equal(order, shownOrder);
                }, data);
            }
        }

        [Fact]
        public void ProxyLinkOpensOptionsOnTheProxyTab()
        {
            MainHarness.Run(h =>
            {
                bool onProxyTab = false;
                Func<bool> ran = WhenOpen<OptionsForm>(f =>
                {
                    TabPage tab = Get<TabControl>(f, "optionsTabControl").SelectedTab;
                    // The shown tab is recognised by holding the proxy type combo, so no tab name
                    // is needed.
                    onProxyTab = tab.Controls.Contains(Get<ComboBox>(f, "proxyTypeCombo"));
                    Get<Button>(f, "closeButton").PerformClick();
                });
                // Calls the link handler directly with a null sender and null arguments.
                h.Call("OnProxyLinkClicked", null, null);
                Assert.True(ran(), "the options dialog did not open");
                Assert.True(onProxyTab, "the proxy settings are not on the tab shown");
            });
        }

        [Fact]
        public void ActivationFromOptionsIsRefusedAndTheFreeLimitsStay()
        {
            MainHarness.Run(h =>
            {
                // Acceleration is turned on with 4 slots beforehand, so the final asserts show
                // that the refused activation sets them back to off and 1.
                h.Settings.set(Main.PropertyNames.EnableAcceleratedDownload.ToString(), true);
                h.Settings.set(Main.PropertyNames.SlotsForContentDownload.ToString(), 4);
                bool refusalShown = false, activateEnabledAgain = false, accelerationOffered = true;
                Func<bool> ran = WhenOpen<OptionsForm>(f =>
                {
                    // Counts as offered when delayCheck is enabled or checked; the flag starts
                    // true so that a dialog that never ran cannot pass this check.
                    accelerationOffered = Get<CheckBox>(f, "delayCheck").Enabled || Get<CheckBox>(f, "delayCheck").Checked;
                    Get<TabControl>(f, "optionsTabControl").SelectedTab = Get<TabPage>(f, "systemTab");
                    Application.DoEvents();
                    Get<TextBox>(f, "customFolderTextBox").Text = "AAAA-BBBB-CCCC-DDDD";
                    // The answer comes back from a worker thread as a message over the dialog.
                    Func<bool> answered = WhenOpen<Form>(box =>
                    {
                        refusalShown = true;
                        box.Close();
                    }, box => box.GetType().FullName.Contains("MessageBox"));
                    Get<Button>(f, "activateButton").PerformClick();
                    // Waits up to 20 s for the reply and for the activate button to be enabled
                    // again; the next line records whether it was.
                    TestEnvironment.WaitFor(() => answered() && Get<Button>(f, "activateButton").Enabled, 20000);
                    activateEnabledAgain = Get<Button>(f, "activateButton").Enabled;
                    // The field is emptied before OK is pressed.
                    Get<TextBox>(f, "customFolderTextBox").Text = "";
                    Get<Button>(f, "okButton").PerformClick();
                });
                OpenFromMenu(h, "editPresetMenuItem");
                Assert.True(ran(), "the options dialog did not open");
                Assert.True(refusalShown, "no answer to the activation");
                Assert.True(activateEnabledAgain, "the activate button stays disabled");
                Assert.False(h.Settings.getBool(Defs.PN.IsActivated.ToString()));
                Assert.False(accelerationOffered, "accelerated download offered without activation");
                Assert.False(h.Settings.getBool(Main.PropertyNames.EnableAcceleratedDownload.ToString()));
                Assert.Equal(1, h.Settings.getInt(Main.PropertyNames.SlotsForContentDownload.ToString()));
            });
        }

        /// <summary>
        /// Serves the clips and, in a shown main window (in dataFolder when given), downloads them
        /// in turn, a second apart, into a new output folder; then runs body.
        /// </summary>
        private static void AfterDownloads(string[] clips, Action<MainHarness> body, string dataFolder = null)
        {
            string www = TestEnvironment.NewFolder("www");
            foreach (string clip in clips)
            {
                TestEnvironment.MakeMedia(www, clip);
            }
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    // Each call sets a new output folder.
                    h.Settings.set(Defs.PN.OutputFolder.ToString(), TestEnvironment.NewFolder("out"));
                    for (int i = 0; i < clips.Length; i++)
                    {
                        // A condition that is never true makes WaitFor just sleep for its timeout:
                        // no wait before the first clip and 1.1 s before each later one, so their
                        // completion times differ and the history order is predictable.
                        TestEnvironment.WaitFor(() => false, i == 0 ? 0 : 1100);
                        Download(h, server.BaseUrl + clips[i]);
                    }
                    body(h);
                }, dataFolder);
            }
        }

        [Fact]
        public void HistoryListsCompletedDownloadsNewestFirstAndRedownloadAddsAgain()
        {
            AfterDownloads(new[] { "first.mp4", "second.mp4" }, h =>
            {
                HistoryForm history = OpenHistory(h);
                Dl2View view = Get<Dl2View>(history, "dl2View");
                // Newest first: second.mp4 finished last.
                Assert.Equal(new[] { "second.mp4", "first.mp4" }, view.Items.ToArray().Select(i => Path.GetFileName(i.Url)));

                // Row 1 is first.mp4, the older download.
                view.SelectItem(view.Items[1]);
                Get<ToolStripMenuItem>(history, "redownloadMenuItem").PerformClick();
                // Redownload adds a new row for the same URL instead of reusing the completed one,
                // which gives three rows.
                Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("first.mp4") && i.State != DliItem.ItemState.Completed, 10000));
                Assert.Equal(3, h.List.Items.Count);
                history.Close();
            });
        }

        [Fact]
        public void ItemRemovedInHistoryLeavesTheListOnEveryClose()
        {
            AfterDownloads(new[] { "a.mp4", "b.mp4" }, h =>
            {
                foreach (string name in new[] { "a.mp4", "b.mp4" })
                {
                    HistoryForm history = OpenHistory(h);
                    Dl2View view = Get<Dl2View>(history, "dl2View");
                    view.SelectItem(view.Items.ToArray().Single(i => i.Url.EndsWith(name)));
                    Get<ToolStripMenuItem>(history, "removeMenuItem").PerformClick();
                    history.Close();
                    // The next pass opens the window again, so closing it must not dispose it.
                    Assert.False(history.IsDisposed, "the history window was disposed on close");
                    // Removing an entry in history also removes it from the main list, on each
                    // pass.
                    Assert.DoesNotContain(h.List.Items.ToArray(), i => i.Url.EndsWith(name));
                }
                Assert.Empty(h.List.Items.ToArray());
            });
        }

        [Fact]
        public void HistoryClearedInItsWindowStaysEmptyAfterARestart()
        {
            string data = TestEnvironment.NewFolder("data");
            AfterDownloads(new[] { "old.mp4" }, h =>
            {
                HistoryForm history = OpenHistory(h);
                Get<ToolStripMenuItem>(history, "clearMenuItem").PerformClick();
                // Clearing empties the history view and also the main list.
                Assert.Empty(Get<Dl2View>(history, "dl2View").Items.ToArray());
                history.Close();
                Assert.Empty(h.List.Items.ToArray());
            }, data);

            MainHarness.Run(h =>
            {
                // A second run on the same data folder, with the cleared history expected to stay
                // cleared.
                Assert.Empty(h.List.Items.ToArray());
                Func<bool> ran = WhenOpen<HistoryForm>(f => { });
                OpenFromMenu(h, "showHistoryMenuItem");
                // Waits only 3 s and doesn't assert the result: the restarted window may show no
                // history window, and either no window or an empty one passes.
                TestEnvironment.WaitFor(ran, 3000);
                HistoryForm history = Application.OpenForms.OfType<HistoryForm>().SingleOrDefault(f => f.Visible);
                Assert.True(history == null || Get<Dl2View>(history, "dl2View").Items.Count == 0, "the cleared history came back");
            }, data);
        }

        [Fact]
        public void HistoryOlderThanTheClearPeriodIsClearedAtTheStart()
        {
            string data = TestEnvironment.NewFolder("data");
            AfterDownloads(new[] { "old.mp4" }, h =>
            {
                // The history was last cleared eight days ago; the chosen period is seven days.
                h.Settings.set(Main.PropertyNames.ClearHistoryIndex.ToString(), 1);
                // LastClearHistoryTme is stored as ticks; eight days back is past the seven days
                // of index 1.
                h.Settings.set(Main.PropertyNames.LastClearHistoryTme.ToString(), DateTime.Now.AddDays(-8).Ticks);
            }, data);

            MainHarness.Run(h =>
            {
                var store = h.Field<DownloadCore.DownloadQueueStore>("connectionInfo");
                // Stops the store's processing before its loaded items are read.
                h.Call("StopProcessing", store);
                Assert.Empty(store.LoadedItems);
                Assert.Empty(h.List.Items.ToArray());
                Timer timer = h.Field<Timer>("historyTimer");
                Assert.True(timer.Enabled, "the history timer is not running");
                // Intervals are in milliseconds: seven days is 604800000, and the lower bound lets
                // the interval be up to 10 minutes (600000 ms) short of that.
                Assert.InRange(timer.Interval, 7 * 86400000 - 600000, 7 * 86400000);
            }, data);
        }

        [Fact]
        public void HistorySearchShowsOnlyTheMatchingTitles()
        {
            AfterDownloads(new[] { "first.mp4", "second.mp4" }, h =>
            {
                HistoryForm history = OpenHistory(h);
                Dl2View view = Get<Dl2View>(history, "dl2View");
                Assert.Equal(2, view.Items.Count);
                // Searching "SEC" in capitals still matches second.mp4 and no other row.
                Get<SearchTextBox>(history, "searchTextBox").Text = "SEC";
                Assert.Equal(new[] { "second.mp4" }, view.Items.ToArray().Select(i => Path.GetFileName(i.Url)));
                history.Close();
            });
        }

        [Fact]
        public void StatisticsShowsFinishedAndWaitingDownloads()
        {
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "done.mp4");
            TestEnvironment.MakeMedia(www, "waiting.mp4");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(Defs.PN.OutputFolder.ToString(), TestEnvironment.NewFolder("out"));
                    Download(h, server.BaseUrl + "done.mp4");
                    h.Paste(server.BaseUrl + "waiting.mp4");
                    // The second clip is left Ready without being downloaded, so it counts as
                    // waiting.
                    Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("waiting.mp4") && i.State == DliItem.ItemState.Ready, 20000));

                    string waiting = null, finished = null;
                    Func<bool> ran = WhenOpen<StatisticsForm>(f =>
                    {
                        waiting = Get<Label>(f, "m_lblTotalFilesValue").Text;
                        finished = Get<Label>(f, "m_lblTotalSizeValue").Text;
                        f.Close();
                    });
                    // The statistics dialog is opened from toolbarMenuItem.
                    OpenFromMenu(h, "toolbarMenuItem");
                    Assert.True(ran(), "the statistics dialog did not open");
                    // One completed download and one Ready row each give "1".
                    Assert.Equal("1", finished);
                    Assert.Equal("1", waiting);
                });
            }
        }
    }
}
