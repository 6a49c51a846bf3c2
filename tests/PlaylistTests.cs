/*
 * Checks how a page or .m3u file listing several clips becomes one playlist row with sub-items.
 * The tests cover detection, the cap on entries, removal while loading, renaming, and downloading
 * only the ticked entries. ServePlaylistPage builds the served page, PasteAndDetect pastes it and
 * waits until the row and every entry are ready, and InPlaylistWindow drives the modal playlist
 * window from a Windows Forms timer. Saved files are then matched by MediaDigest to the served
 * clips, found either in the output folder or through each entry's output file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class PlaylistTests
    {
        /// <summary>A page list.html linking count clips clip0.mp4...; the first three exist and differ.</summary>
        private static string ServePlaylistPage(int count = 3)
        {
            string www = TestEnvironment.NewFolder("www");
            StringBuilder page = new StringBuilder("<html><head><title>Clips</title></head><body>");
            for (int i = 0; i < count; i++)
            {
                string name = "clip" + i + ".mp4";
                // Only clip0 to clip2 are created. With count 25, the links clip3.mp4 to
                // clip24.mp4 point at files that do not exist, which is enough for the test that
                // only counts entries.
                if (i < 3)
                {
                    // Each clip gets its own hue shift (0, 60 and 120 for i = 0, 1, 2) and its own
                    // title, so the three files differ and each saved file can be matched to one
                    // source by digest.
                    TestEnvironment.MakeMedia(www, name, "-vf hue=h=" + (i * 60) + " -c:v libx264 -pix_fmt yuv420p -c:a aac -metadata title=clip" + i);
                }
                page.Append("<a href=\"" + name + "\">" + name + "</a> ");
            }
            File.WriteAllText(Path.Combine(www, "list.html"), page.Append("</body></html>").ToString());
            return www;
        }

        private static T Get<T>(object form, string field)
        {
            // Reads a private instance field by name. A wrong name makes GetField return null, and
            // the call then throws.
            return (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>Pastes the playlist URL and waits until its row and all its entries are ready.</summary>
        private static DliItem PasteAndDetect(MainHarness h, string url)
        {
            h.Paste(url);
            // The playlist row is found by IsMultiItem together with Ready. The failure message
            // lists every row's URL and state to show what was detected instead.
            DliItem playlist = h.WaitForItem(i => i.IsMultiItem && i.State == DliItem.ItemState.Ready, 30000);
            Assert.True(playlist != null, "no playlist row: " + string.Join(", ", h.List.Items.Select(i => i.Url + " " + i.State)));
            DliItemInfo info = (DliItemInfo)playlist.UserData;
            // Beyond the row being Ready, this wait needs ItemsReadyToDownload, and every sub-item
            // Ready with its StreamDefs filled in, before the caller goes on.
            Assert.True(TestEnvironment.WaitFor(() => info.ItemsReadyToDownload && info.SubItems.All(s => s.State == DliItem.ItemState.Ready && ((DliItemInfo)s.UserData).StreamDefs != null), 30000), "entries not detected");
            return playlist;
        }

        /// <summary>
        /// Opens the playlist's window as the list does (ShowDownloadOptions); once pick finds a
        /// shown row, act runs on it and OK is pressed.
        /// </summary>
        private static void InPlaylistWindow(MainHarness h, DliItem playlist, Func<ListView, ListViewItem> pick, Action<ListViewItem> act)
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps firing while
            // ShowDownloadOptions holds the window open. It is started before that call because
            // the call returns only once the window has closed.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                PlaylistForm form = Application.OpenForms.OfType<PlaylistForm>().FirstOrDefault(f => f.Visible);
                // Each tick looks for a visible PlaylistForm and, through its private
                // downloadView, the ListView inside it. pick returns null until the wanted row is
                // shown, and in that case the tick waits for the next one.
                ListViewItem row = form == null ? null : pick((ListView)Get<Dl2View>(form, "downloadView").Controls[0]);
                if (row == null)
                    return;
                // The timer is stopped before acting, so the action and the button press happen
                // only once.
                timer.Stop();
                act(row);
                Get<Button>(form, "browseButton").PerformClick();
            };
            timer.Start();
            h.Call("ShowDownloadOptions", playlist);
            timer.Dispose();
        }

        [Fact]
        public void PastedPlaylistPageListsThreeEntriesAndDownloadsTheTwoChecked()
        {
            string www = ServePlaylistPage();
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), output);
                    DliItem playlist = PasteAndDetect(h, server.BaseUrl + "list.html");
                    // VideoCount includes all three linked entries before any of them is unticked.
                    Assert.Equal(3, playlist.VideoCount);

                    // The user opens the playlist window, unticks the third entry and presses OK.
                    int shownEntries = -1;
                    // A row is picked only once three rows are listed, so the third entry exists
                    // when it is unticked.
                    InPlaylistWindow(h, playlist, rows => rows.Items.Count < 3 ? null : rows.Items[2], row =>
                    {
                        shownEntries = row.ListView.Items.Count;
                        row.Checked = false;
                    });
                    // shownEntries starts at -1, so this assertion also fails if the action never
                    // ran.
                    Assert.Equal(3, shownEntries);
                    // Unticking the row in the window must carry over to the playlist, leaving 2
                    // of 3 entries checked.
                    Assert.Equal(2, playlist.CheckedVideoCount);

                    h.Call("ProcessDownloads", playlist);
                    Assert.True(h.WaitForItem(i => i == playlist && i.State == DliItem.ItemState.Completed, 60000) != null, "playlist not completed: " + playlist.State);
                });
            }
            // Exactly two digests, containing those of clip0 and clip1, rule out clip2 having been
            // saved.
            string[] files = Directory.GetFiles(output).Select(TestEnvironment.MediaDigest).ToArray();
            Assert.Equal(2, files.Length);
            Assert.Contains(TestEnvironment.MediaDigest(Path.Combine(www, "clip0.mp4")), files);
            Assert.Contains(TestEnvironment.MediaDigest(Path.Combine(www, "clip1.mp4")), files);
        }

        [Fact]
        public void PlaylistPageOnTheCommandLineDownloadsAllItsEntries()
        {
            string www = ServePlaylistPage();
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                string log;
                // No entry can be unticked from the command line, so all three clips have to be
                // saved.
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "list.html -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            string[] files = Directory.GetFiles(output).Select(TestEnvironment.MediaDigest).ToArray();
            Assert.Equal(3, files.Length);
            foreach (string clip in new[] { "clip0.mp4", "clip1.mp4", "clip2.mp4" })
            {
                Assert.Contains(TestEnvironment.MediaDigest(Path.Combine(www, clip)), files);
            }
        }

        [Fact]
        public void EmptyPlaylistEndsInFailedRow()
        {
            string www = TestEnvironment.NewFolder("www");
            // A playlist made of the header alone, with no entries.
            File.WriteAllText(Path.Combine(www, "empty.m3u"), "#EXTM3U\n");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Paste(server.BaseUrl + "empty.m3u");
                    DliItem row = h.WaitForItem(i => i.State == DliItem.ItemState.Failed, 20000);
                    Assert.True(row != null, "not failed: " + h.List.Items[0].State);
                    // The failed row reports a VideoCount of 0.
                    Assert.Equal(0, row.VideoCount);
                });
            }
        }

        [Fact]
        public void WithoutActivationPlaylistIsCutToTwentyEntries()
        {
            string www = ServePlaylistPage(25);
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    // The setting is raised to 100 so that it cannot be what cuts the list. Of the
                    // 25 linked entries, only 20 sub-items may be made.
                    h.Settings.set(FreeAllDownload.Main.PropertyNames.MaxVideoCountForPlaylist.ToString(), 100);
                    h.Paste(server.BaseUrl + "list.html");
                    DliItem playlist = h.WaitForItem(i => i.IsMultiItem && i.State == DliItem.ItemState.Ready, 30000);
                    Assert.True(playlist != null, "no playlist row: " + h.List.Items[0].State);
                    Assert.Equal(20, ((DliItemInfo)playlist.UserData).SubItems.Count);
                });
            }
        }

        [Fact]
        public void RemovingThePlaylistBeingReadLetsTheNextOneLoad()
        {
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "a.mp4");
            // 100000 filler characters at 20000 bytes per second take about five seconds to serve,
            // so slow.m3u is still loading well after next.m3u is pasted.
            File.WriteAllText(Path.Combine(www, "slow.m3u"), "#EXTM3U\n" + new string('#', 100000) + "\na.mp4\n");
            File.WriteAllText(Path.Combine(www, "next.m3u"), "#EXTM3U\na.mp4\n");
            using (var server = new LocalServer(www) { BytesPerSecond = 20000 })
            {
                MainHarness.Run(h =>
                {
                    h.Paste(server.BaseUrl + "slow.m3u");
                    h.Paste(server.BaseUrl + "next.m3u");
                    DliItem slow = h.WaitForItem(i => i.Url.EndsWith("slow.m3u"), 5000);
                    // The condition is never true, so this simply waits one second before checking
                    // that slow.m3u is still Opening.
                    TestEnvironment.WaitFor(() => false, 1000);
                    Assert.Equal(DliItem.ItemState.Opening, slow.State);
                    // Removing the row that is still being read must let next.m3u, pasted behind
                    // it, reach Ready with its one entry.
                    h.Call("RemoveItem", slow, false);
                    DliItem next = h.WaitForItem(i => i.Url.EndsWith("next.m3u") && i.State == DliItem.ItemState.Ready, 20000);
                    Assert.True(next != null, "next playlist: " + h.List.Items.Last().State);
                    Assert.Equal(1, next.VideoCount);
                });
            }
        }

        [Fact]
        public void EntryUntickedWhileDownloadingIsPausedAndResumedWhenKept()
        {
            string www = ServePlaylistPage();
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), TestEnvironment.NewFolder("out"));
                    DliItem playlist = PasteAndDetect(h, server.BaseUrl + "list.html");
                    // The rate is lowered only after detection. Detection therefore stays quick,
                    // while each entry downloads slowly enough to be caught in the Downloading
                    // state.
                    server.BytesPerSecond = 15000;
                    h.Call("ProcessDownloads", playlist);

                    // In the playlist window the user unticks the entry being downloaded: it is
                    // paused while the program asks, and "No" (the question closed) resumes it.
                    DliItem entry = null;
                    bool pausedWhileAsked = false;
                    // The callback sees each dialog. It lets the playlist window through
                    // untouched, and for any other dialog it records whether the entry was Paused
                    // at that moment.
                    using (new DialogCatcher(h.Main, null, (form, n) =>
                    {
                        if (form is PlaylistForm)
                            return false;
                        // entry is set in the action just before the row is unticked, and
                        // unticking is what brings up the question, so entry is not null here.
                        pausedWhileAsked = entry.State == DliItem.ItemState.Paused;
                        return true;
                    }))
                    {
                        // The row picked is whichever entry is Downloading on that tick, found
                        // through the DliItem in each row's Tag.
                        InPlaylistWindow(h, playlist, rows => rows.Items.Cast<ListViewItem>().FirstOrDefault(r => ((DliItem)r.Tag).State == DliItem.ItemState.Downloading), row =>
                        {
                            entry = (DliItem)row.Tag;
                            row.Checked = false;
                        });
                    }
                    Assert.True(entry != null, "no entry was downloading");
                    Assert.True(pausedWhileAsked, "the entry was not paused while the program asked");
                    // Declining the question keeps the entry ticked.
                    Assert.True(entry.Checked);
                    // The playlist goes on with its other entries, and ends when all have ended.
                    DliItem[] entries = ((DliItemInfo)playlist.UserData).SubItems.ToArray();
                    Assert.True(h.WaitForItem(i => i == playlist && i.State == DliItem.ItemState.Completed, 90000) != null,
                        "playlist " + playlist.State + ", entries " + string.Join(", ", entries.Select(s => s.State)));
                    foreach (DliItem done in entries)
                    {
                        Assert.Equal(DliItem.ItemState.Completed, done.State);
                        // Each entry's saved file, found through OutputFileNameAfterDownloading,
                        // must match the served clip that has the same name as the last part of
                        // its URL.
                        Assert.Equal(TestEnvironment.MediaDigest(Path.Combine(www, Path.GetFileName(done.Url))), TestEnvironment.MediaDigest(((DliItemInfo)done.UserData).OutputFileNameAfterDownloading));
                    }
                });
            }
        }

        [Fact]
        public void RenamedPlaylistDownloadsIntoTheFolderOfItsNewTitle()
        {
            string www = ServePlaylistPage();
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), output);
                    // With a folder per playlist, the files go into a subfolder named after the
                    // playlist's title.
                    h.Settings.set(FreeAllDownload.Main.PropertyNames.CreateFolderForPlaylist.ToString(), true);
                    DliItem playlist = PasteAndDetect(h, server.BaseUrl + "list.html");
                    // The row is selected first because OnEditTitleClick is invoked with no item
                    // passed.
                    h.List.SelectItem(playlist);
                    // The list menu's rename asks for the new title.
                    using (new DialogCatcher(h.Main, null, (form, n) =>
                    {
                        // The dialog's single TextBox receives the new title, and its AcceptButton
                        // is clicked to confirm it.
                        form.Controls.OfType<TextBox>().Single().Text = "Renamed";
                        ((Button)form.AcceptButton).PerformClick();
                        return false;
                    }))
                    {
                        h.Call("OnEditTitleClick", null, System.EventArgs.Empty);
                    }
                    Assert.Equal("Renamed", playlist.Title);
                    h.Call("ProcessDownloads", playlist);
                    Assert.True(h.WaitForItem(i => i == playlist && i.State == DliItem.ItemState.Completed, 60000) != null, "playlist not completed: " + playlist.State);
                });
            }
            // All three entries must land in output/Renamed, not in a folder named after the
            // page's title, Clips.
            Assert.Equal(3, Directory.GetFiles(Path.Combine(output, "Renamed")).Length);
        }
    }
}
