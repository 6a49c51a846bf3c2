/*
 * Tests the program's tag writing, cover art, M3U playlist, URL-list import and export, and
 * popular list, end to end. Each test either starts the built program with a command line or
 * drives its main window through MainHarness. Media comes from ffmpeg and is served from a fresh
 * folder by LocalServer. The resulting MP3 is found by probing each output file with ffprobe, and
 * its tags are read with TagLib. Most window tests follow one path: WithSongPage builds and serves
 * the page, DownloadAsMp3 waits for the item to reach Ready and then Completed, and the test then
 * changes or inspects the file. Modal dialogs are answered by arming WhenDialogShows before the
 * call that opens them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>Tags and cover art, the M3U playlist, URL lists and the popular list.</summary>
    public class TagsTests
    {
        /// <summary>A page titled "My Song" that plays clip.mp4 with cover.jpg as its poster.</summary>
        private static string MakeSongPage(string www)
        {
            // The clip is made first so the page's video src resolves. cover.jpg is a single red
            // 160x120 frame, and its exact bytes are later compared with the embedded picture.
            TestEnvironment.MakeMedia(www, "clip.mp4");
            TestEnvironment.Run("ffmpeg", "-loglevel error -y -f lavfi -i color=c=red:size=160x120 -frames:v 1 \"" + Path.Combine(www, "cover.jpg") + "\"", null, 60000);
            File.WriteAllText(Path.Combine(www, "song.html"), "<html><head><title>My Song</title></head><body><video src=\"clip.mp4\" poster=\"cover.jpg\"></video></body></html>");
            return Path.Combine(www, "cover.jpg");
        }

        /// <summary>The MP3 among the files of the folder (the program's output names carry no extension here).</summary>
        private static string FindMp3(string folder)
        {
            // Files are probed in the order GetFiles lists them, and the first whose container
            // ffprobe names as mp3 wins.
            foreach (string file in Directory.GetFiles(folder))
            {
                string output;
                // nw=1:nk=1 prints the bare format name with no section wrapper or key, so only
                // the trailing line break has to be trimmed.
                TestEnvironment.Run("ffprobe", "-v error -show_entries format=format_name -of default=nw=1:nk=1 \"" + file + "\"", null, 30000, out output);
                if (output.Trim() == "mp3")
                {
                    return file;
                }
            }
            // Null when no file probes as MP3.
            return null;
        }

        private static TagLib.File ReadMp3(string file)
        {
            // The MIME type is passed explicitly because the output names carry no extension, so
            // TagLib cannot choose the MP3 reader from the name.
            return TagLib.File.Create(file, "taglib/mp3", TagLib.ReadStyle.Average);
        }

        /// <summary>In the shown main window: MP3 preset, output folder, the URL pasted and downloaded to the end.</summary>
        private static DliItem DownloadAsMp3(MainHarness h, string url, string output)
        {
            // Set before the paste and the download that follow it.
            h.Settings.set(Defs.PN.OutputFolder.ToString(), output);
            // Combo entry 2 is the presets file's "MP3 192 kbps" (entry 0 is download only).
            h.Field<ComboBox>("presetComboBox").SelectedIndex = 2;
            h.Paste(url);
            // A null result means no item reached Ready within 20 s; the failure message then
            // reports the first list item's state.
            DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
            Assert.True(item != null, "not ready: " + h.List.Items[0].State);
            // ProcessDownloads is invoked by name with the ready item, and 60 s are allowed for
            // Completed.
            h.Call("ProcessDownloads", item);
            Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000) != null, "not completed: " + item.State);
            return item;
        }

        /// <summary>Serves the song page and runs body in a shown main window with the page's URL and a new output folder.</summary>
        private static void WithSongPage(Action<MainHarness, string, string> body)
        {
            // NewFolder adds a random suffix, so the output folder holds only what this test
            // produces.
            string www = TestEnvironment.NewFolder("www");
            MakeSongPage(www);
            string output = TestEnvironment.NewFolder("out");
            // The server stays up for the whole of MainHarness.Run, so the page, clip and cover
            // can be fetched at any point in body.
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h => body(h, server.BaseUrl + "song.html", output));
            }
        }

        /// <summary>Runs answer on the UI thread once a modal window other than the main one shows.</summary>
        private static void WhenDialogShows(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the thread whose message loop runs it. The check
            // therefore runs on the UI thread while the caller is blocked inside the modal
            // dialog's loop.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // A copy of OpenForms is enumerated, so forms that open or close during the loop
                // do not disturb it.
                foreach (Form form in new ArrayList(Application.OpenForms))
                {
                    if (form.Modal && form.Visible)
                    {
                        // The timer is stopped and disposed before answer runs, so one arming
                        // answers one dialog, and a window that answer itself opens is not caught
                        // here.
                        timer.Stop();
                        timer.Dispose();
                        answer(form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>Types the path into a file dialog's name box and presses its Save/Open button.</summary>
        private static void AnswerFileDialog(Form dialog, string path)
        {
            // Only the dialog's top-level controls are searched.
            foreach (Control control in dialog.Controls)
            {
                ComboBox box = control as ComboBox;
                // The exact-type test skips ComboBox subclasses. DropDown style keeps only
                // editable boxes, since a DropDownList box cannot take typed text.
                if (box != null && box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    box.Text = path;
                }
            }
            ((Button)dialog.AcceptButton).PerformClick();
        }

        [Fact]
        public void DownloadedMp3CarriesTheTitleAndCoverOfItsPage()
        {
            string www = TestEnvironment.NewFolder("www");
            string cover = MakeSongPage(www);
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                string log;
                // -exit lets the process end on its own after its work, so the 180 s wait in
                // RunProgram returns an exit code. The log becomes the failure message.
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "song.html -output " + output + " -presetc 2 -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            // The server is already disposed here; only the file on disk is examined.
            string mp3 = FindMp3(output);
            Assert.NotNull(mp3);
            using (TagLib.File file = ReadMp3(mp3))
            {
                Assert.Equal("My Song", file.Tag.Title);
                // Assert.Single fails unless exactly one picture is attached, and it returns that
                // picture.
                TagLib.IPicture picture = Assert.Single(file.Tag.Pictures);
                Assert.Equal("image/jpeg", picture.MimeType);
                // Byte equality with cover.jpg shows the poster was embedded as fetched, not
                // re-encoded.
                Assert.Equal(File.ReadAllBytes(cover), picture.Data.Data);
            }
        }

        [Fact]
        public void GetTagsMenuPutsTheItemsTagsBackIntoTheFile()
        {
            WithSongPage((h, url, output) =>
            {
                DownloadAsMp3(h, url, output);
                string mp3 = FindMp3(output);
                using (TagLib.File file = ReadMp3(mp3))
                {
                    // Every tag type is stripped and saved, so a title or picture found afterwards
                    // must come from StartTagging.
                    file.RemoveTags(TagLib.TagTypes.AllTags);
                    file.Save();
                }
                // The menu's handler (Main.MenusAndTagging): the recognition stand-in finds nothing, the
                // progress window closes, and the tags the item carries are written again.
                h.Call("StartTagging", null, EventArgs.Empty);
                // The file is reopened on each poll because the tags are written later. WaitFor
                // pumps the message loop between polls so UI-thread work can go on.
                Assert.True(TestEnvironment.WaitFor(() =>
                {
                    using (TagLib.File file = ReadMp3(mp3))
                    {
                        return file.Tag.Title == "My Song" && file.Tag.Pictures.Length == 1;
                    }
                }, 20000));
            });
        }

        [Fact]
        public void TagEditorWritesTheEditedTitleIntoTheMp3()
        {
            WithSongPage((h, url, output) =>
            {
                DliItem item = DownloadAsMp3(h, url, output);
                // Selection determines which item the tags window opens for.
                h.List.SelectItem(item);
                // The tags window shows the item's title. "Auto tags" looks the file up (Main.LanguageTagLookup
                // StartTagging; the stand-in finds nothing) and comes back; then the user changes
                // the title and presses OK.
                WhenDialogShows(dialog =>
                {
                    // Auto tags is clicked before the edit, so the edited title is what the box
                    // holds when OK is pressed.
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Auto tags").PerformClick();
                    // The box is found by its content, so it must still read My Song after the
                    // lookup. Single fails if no box or two boxes match.
                    dialog.Controls.OfType<TextBox>().Single(b => b.Text == "My Song").Text = "Edited title";
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                // The armed timer answers the window this call opens; the write itself is then
                // polled for.
                h.Call("OnConvertClicked", null, EventArgs.Empty);
                string mp3 = FindMp3(output);
                Assert.True(TestEnvironment.WaitFor(() =>
                {
                    using (TagLib.File file = ReadMp3(mp3))
                    {
                        return file.Tag.Title == "Edited title";
                    }
                }, 20000));
            });
        }

        [Fact]
        public void AutoCompletedTagsAreWrittenAndTheOriginalIsRemoved()
        {
            WithSongPage((h, url, output) =>
            {
                // The setting must be on before the download, because the tags are completed as
                // part of it.
                h.Settings.set(Defs.PN.AutoCompleteTags.ToString(), true);
                DownloadAsMp3(h, url, output);
                // Left: the MP3 and the page's cover saved beside it.
                Assert.True(TestEnvironment.WaitFor(() => Directory.GetFiles(output).Length == 2, 20000), "the original download was not removed");
                using (TagLib.File file = ReadMp3(FindMp3(output)))
                {
                    Assert.Equal("My Song", file.Tag.Title);
                }
            });
        }

        [Fact]
        public void CoverLeftOutInTheTagEditorIsLeftOutOfTheNextDownload()
        {
            string www = TestEnvironment.NewFolder("www");
            MakeSongPage(www);
            string output = TestEnvironment.NewFolder("out");
            // The same page again from a second address.
            using (var server = new LocalServer(www))
            using (var other = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    // The first download's item is selected so the tags window applies to it.
                    h.List.SelectItem(DownloadAsMp3(h, server.BaseUrl + "song.html", output));
                    WhenDialogShows(dialog =>
                    {
                        // The cleared Attach picture box, confirmed with OK, is the choice the
                        // second download must honour.
                        dialog.Controls.OfType<CheckBox>().Single(c => c.Text == "Attach picture").Checked = false;
                        ((Button)dialog.AcceptButton).PerformClick();
                    });
                    h.Call("OnConvertClicked", null, EventArgs.Empty);

                    h.Paste(other.BaseUrl + "song.html");
                    // StartsWith(other.BaseUrl) picks out the second item, because the first item
                    // is still in the list.
                    DliItem next = h.WaitForItem(i => i.Url.StartsWith(other.BaseUrl) && i.State == DliItem.ItemState.Ready, 20000);
                    Assert.NotNull(next);
                    h.Call("ProcessDownloads", next);
                    Assert.NotNull(h.WaitForItem(i => i == next && i.State == DliItem.ItemState.Completed, 60000));
                    // The path comes from the item's own info: the folder also holds the first
                    // download's files, and FindMp3 would return whichever MP3 it probed first.
                    using (TagLib.File file = ReadMp3(((DliItemInfo)next.UserData).OutputFileNameAfterConversion))
                    {
                        Assert.Equal("My Song", file.Tag.Title);
                        Assert.Empty(file.Tag.Pictures);
                    }
                });
            }
        }

        [Fact]
        public void GetTagsMenuClosesItsWindowWhenNoFileIsLeftToScan()
        {
            WithSongPage((h, url, output) =>
            {
                DownloadAsMp3(h, url, output);
                // The finished file was moved away: the worker skips it and ends before the
                // progress window has shown; the window must close all the same.
                foreach (string file in Directory.GetFiles(output))
                {
                    // With every file deleted, StartTagging has nothing to scan.
                    File.Delete(file);
                }
                // The call is timed; more than 10 s counts as the progress window not closing.
                DateTime start = DateTime.Now;
                h.Call("StartTagging", null, EventArgs.Empty);
                Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(10));
            });
        }

        [Fact]
        public void M3uPlaylistListsTheConvertedFiles()
        {
            WithSongPage((h, url, output) =>
            {
                h.Settings.set(Defs.PN.CreateM3UPlaylist.ToString(), true);
                DownloadAsMp3(h, url, output);
                // The playlist is polled for before Assert.Single requires exactly one .m3u file.
                Assert.True(TestEnvironment.WaitFor(() => Directory.GetFiles(output, "*.m3u").Length > 0, 20000), "no playlist");
                string playlist = Assert.Single(Directory.GetFiles(output, "*.m3u"));
                // Blank lines and lines starting with # are dropped, and each remaining entry is
                // read as a name relative to the output folder.
                string[] entries = File.ReadAllLines(playlist).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray();
                // The original download is deleted after conversion: the playlist lists the MP3.
                Assert.Equal(new[] { FindMp3(output) }, entries.Select(e => Path.Combine(output, e)).ToArray());
            });
        }

        [Fact]
        public void ExportedUrlListImportedAgainAddsTheSameUrls()
        {
            string www = TestEnvironment.NewFolder("www");
            // The folder exists but the file does not, so File.Exists afterwards shows that the
            // export wrote it.
            string listFile = Path.Combine(TestEnvironment.NewFolder("lists"), "urls.txt");
            string[] urls;
            using (var server = new LocalServer(www))
            {
                urls = new[] { server.BaseUrl + "one.mp4", server.BaseUrl + "two.mp4", server.BaseUrl + "three.mp4" };
                MainHarness.Run(h =>
                {
                    // One CRLF-joined paste; the count of 3 shows that each line became its own
                    // item.
                    h.Paste(string.Join("\r\n", urls));
                    Assert.Equal(3, h.List.Items.Count);
                    // Armed before ExportUrlList because the save dialog blocks that call until it
                    // is answered.
                    WhenDialogShows(dialog => AnswerFileDialog(dialog, listFile));
                    h.Call("ExportUrlList", null, EventArgs.Empty);
                });
                Assert.True(File.Exists(listFile));
                // A new list in another data folder: the import adds the same URLs.
                MainHarness.Run(h =>
                {
                    // An empty list at the start shows the earlier items did not carry over, so
                    // the items checked below come from the import.
                    Assert.Equal(0, h.List.Items.Count);
                    WhenDialogShows(dialog => AnswerFileDialog(dialog, listFile));
                    h.Call("ImportUrlList", null, EventArgs.Empty);
                    // Both sides are sorted, so the import may add the URLs in any order.
                    Assert.Equal(urls.OrderBy(u => u), h.List.Items.ToArray().Select(i => i.Url).OrderBy(u => u));
                });
            }
        }

        [Fact]
        public void HistoryExportWritesTheDownloadedUrls()
        {
            string www = TestEnvironment.NewFolder("www");
            // A bare clip URL, with no page around it.
            TestEnvironment.MakeMedia(www, "clip.mp4");
            string listFile = Path.Combine(TestEnvironment.NewFolder("lists"), "history.txt");
            // Declared outside the server block so the final assert can use it after the server is
            // gone.
            string url = null;
            using (var server = new LocalServer(www))
            {
                url = server.BaseUrl + "clip.mp4";
                MainHarness.Run(h =>
                {
                    h.Settings.set(Defs.PN.OutputFolder.ToString(), TestEnvironment.NewFolder("out"));
                    h.Paste(url);
                    DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
                    Assert.NotNull(item);
                    h.Call("ProcessDownloads", item);
                    Assert.NotNull(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000));
                    // The dialog's answer writes the history to listFile.
                    WhenDialogShows(dialog => AnswerFileDialog(dialog, listFile));
                    // The history window's export (Main.MenusAndTagging), without its window.
                    h.Call("ExportUrlList");
                });
            }
            // Blank lines are ignored, so a trailing empty line does not count. The one line left
            // must be the downloaded URL.
            Assert.Equal(new[] { url }, File.ReadAllLines(listFile).Where(l => l.Length > 0));
        }

        [Fact]
        public void CommandLineUrlFileIsReadAndItsUrlDownloaded()
        {
            string www = TestEnvironment.NewFolder("www");
            // The clip's path is kept so its digest can be compared with the downloaded copy.
            string clip = TestEnvironment.MakeMedia(www, "clip.mp4");
            string output = TestEnvironment.NewFolder("out");
            string listFile = Path.Combine(TestEnvironment.NewFolder("lists"), "urls.txt");
            using (var server = new LocalServer(www))
            {
                // As an exported list ends: the line break and a blank line.
                File.WriteAllText(listFile, server.BaseUrl + "clip.mp4\r\n\r\n");
                string log;
                int exit = TestEnvironment.RunProgram("-urlfile " + listFile + " -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            // MediaDigest hashes only audio and video packets, so the check holds whatever
            // container or tags the saved file has. Single requires the folder to hold exactly one
            // file.
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(Assert.Single(Directory.GetFiles(output))));
        }

        [Fact]
        public void PopularListIsConfiguredSavedAndItsEntryAddsItsUrl()
        {
            // Both runs share this data folder, and that is how the second run sees the list the
            // first one saved.
            string data = TestEnvironment.NewFolder("data");
            // Set inside the first run's dialog answer and checked against the menu in the second
            // run.
            string removed = null;
            MainHarness.Run(h =>
            {
                IList<MediaFormatHelper.PopularListItem> items = h.Call("GetPopularListItems") as IList<MediaFormatHelper.PopularListItem>;
                Assert.Equal(6, items.Count);
                // The entries lead to the service root on this machine, nowhere else.
                Assert.All(items, i => Assert.StartsWith(DvsUrls.CompanyRootUrl, i.Url));
                WhenDialogShows(dialog =>
                {
                    ListView view = dialog.Controls.OfType<ListView>().Single();
                    // The first row's Tag holds its list item, whose URL is kept to show later
                    // that it is gone.
                    removed = ((MediaFormatHelper.PopularListItem)view.Items[0].Tag).Url;
                    view.Items[0].Selected = true;
                    // The row is selected first so Remove acts on it; OK then keeps the change.
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Remove").PerformClick();
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                h.Call("ConfigurePopularList", null, EventArgs.Empty);
                // The count falls from 6 to 5 as soon as the dialog closes, before any restart.
                Assert.Equal(5, ((IList<MediaFormatHelper.PopularListItem>)h.Call("GetPopularListItems")).Count);
            }, data);
            // The next start reads the saved list; a click on an entry adds its URL.
            MainHarness.Run(h =>
            {
                ToolStripMenuItem popularMenu = h.Field<ToolStripMenuItem>("popularMenu");
                // This program id keeps the popular menu in the main menu.
                Assert.Contains(popularMenu, h.Field<MenuStrip>("mainMenuStrip").Items.Cast<ToolStripItem>());
                // OfType drops separators, and the Tag test drops menu items that are not list
                // entries.
                List<ToolStripMenuItem> entries = popularMenu.DropDownItems.OfType<ToolStripMenuItem>().Where(m => m.Tag is MediaFormatHelper.PopularListItem).ToList();
                Assert.Equal(5, entries.Count);
                Assert.DoesNotContain(removed, entries.Select(m => ((MediaFormatHelper.PopularListItem)m.Tag).Url));
                // No URL has been pasted in this run, so after the click Single finds exactly the
                // entry's URL.
                entries[0].PerformClick();
                Assert.Equal(((MediaFormatHelper.PopularListItem)entries[0].Tag).Url, Assert.Single(h.List.Items.ToArray()).Url);
            }, data);
        }
    }
}
