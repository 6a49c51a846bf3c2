/*
 * Drives the application end to end through the test harness to check conversion and quality
 * selection. A local server serves generated clips or a page, the harness pastes the URL and waits
 * for the row to become Ready, ProcessDownloads starts the download, and ffprobe (through Streams)
 * reports what actually landed on disk. Conversion is chosen either by setting the format combo's
 * SelectedIndex or by the -presetc argument in a batch run, and quality is chosen by clicking
 * entries in the presets menus. Each test makes its own fresh folders, so runs share no files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// Conversion with the preset chosen in the format combo or on the command line, and the
    /// download quality chosen from the presets menus. The shipped presets file lists "Original"
    /// (video), "MP3 192 kbps" (audio) and "MP4 720p" (video); the combo puts the download-only
    /// row ahead of them, so preset N on the command line (-presetc N) is row N.
    /// </summary>
    public class ConvertTests
    {
        /// <summary>
        /// Combo row of the MP3 preset: row 0 is download-only, row 1 "Original" and row 2 "MP3 192
        /// kbps", which matches -presetc 2 in the batch test.
        /// </summary>
        private const int Mp3Row = 2;

        /// <summary>"codec_name,codec_type[,width,height]" of each media stream of the file, in order (an attached cover picture left out).</summary>
        private static string Streams(string file)
        {
            string output;
            // Asks ffprobe for each stream's codec name and type, its width and height when the
            // stream has them, and the attached_pic disposition as the last CSV field; the run is
            // given 30 s.
            TestEnvironment.Run("ffprobe", "-v error -show_entries stream=codec_name,codec_type,width,height:stream_disposition=attached_pic -of csv=p=0 \"" + file + "\"", null, 30000, out output);
            // The last field of each line is the disposition, so lines ending ",1" (a cover
            // picture) are dropped and that field is cut off the rest. A 360p H.264 video with AAC
            // sound comes out as "h264,video,640,360 aac,audio", with streams joined by spaces.
            return string.Join(" ", output.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim()).Where(l => !l.EndsWith(",1")).Select(l => l.Substring(0, l.LastIndexOf(','))));
        }

        private static DliItem DownloadOne(MainHarness h, string url)
        {
            h.Paste(url);
            // Waits up to 20 s for detection to make the row Ready; on timeout the message reports
            // the first row's state.
            DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
            Assert.True(item != null, "not ready: " + h.List.Items[0].State);
            // Starts the download; any conversion of the chosen preset follows within this
            // processing, as the tests read the converted file right after.
            h.Call("ProcessDownloads", item);
            // Completed and Failed both end the 60 s wait, so the item is returned either way and
            // callers assert which state it reached.
            Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Completed || i.State == DliItem.ItemState.Failed, 60000) != null, "not finished: " + item.State);
            return item;
        }

        [Fact]
        public void BatchModeWithMp3PresetLeavesOnlyAnMp3OfTheVideo()
        {
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "clip.mp4");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                string log;
                // Runs the program as its own process with its own data folder: -presetc 2 picks
                // the MP3 preset and -exit lets the run end so its exit code can be checked, with
                // the log shown when it is not zero.
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "clip.mp4 -output " + output + " -presetc 2 -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            // The download is deleted once converted ("save original files" is off by default).
            string file = Assert.Single(Directory.GetFiles(output));
            // ffprobe finds one MP3 audio stream, so the video stream did not survive conversion.
            Assert.Equal("mp3,audio", Streams(file));
        }

        [Fact]
        public void PresetPickedInTheComboConvertsAndSaveOriginalKeepsTheDownload()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "clip.mp4");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(Defs.PN.OutputFolder.ToString(), output);
                    // With SaveOriginalFiles on, the download must outlive its conversion; the
                    // count of two files at the end depends on it.
                    h.Settings.set(Defs.PN.SaveOriginalFiles.ToString(), true);
                    // Setting the index directly is how a user's pick of the MP3 preset in the
                    // combo reaches the code.
                    h.Field<ComboBox>("presetComboBox").SelectedIndex = Mp3Row;

                    DliItem item = DownloadOne(h, server.BaseUrl + "clip.mp4");
                    var info = (DliItemInfo)item.UserData;
                    Assert.Equal(DliItem.ItemState.Completed, item.State);
                    Assert.Equal("mp3,audio", Streams(info.OutputFileNameAfterConversion));
                    // Comparing media digests of the served clip and the kept download shows the
                    // kept file is the unchanged download.
                    Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(info.OutputFileNameAfterDownloading));
                });
            }
            // The kept download and the MP3.
            Assert.Equal(2, Directory.GetFiles(output).Length);
        }

        [Fact]
        public void ConversionThatFfmpegCannotDoEndsInAFailedRow()
        {
            string www = TestEnvironment.NewFolder("www");
            // Serves 40000 generated bytes under an .mp4 name; the download itself succeeds, so
            // the failure the test expects comes from conversion.
            File.WriteAllBytes(Path.Combine(www, "broken.mp4"), Enumerable.Range(0, 40000).Select(i => (byte)(i * 7919 % 251)).ToArray());
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(Defs.PN.OutputFolder.ToString(), output);
                    h.Field<ComboBox>("presetComboBox").SelectedIndex = Mp3Row;

                    DliItem item = DownloadOne(h, server.BaseUrl + "broken.mp4");
                    var info = (DliItemInfo)item.UserData;
                    Assert.Equal(DliItem.ItemState.Failed, item.State);
                    // A failed conversion leaves a non-empty error message on the row's info.
                    Assert.False(string.IsNullOrEmpty(info.LastErrorMessage));
                    Assert.False(File.Exists(info.OutputFileNameAfterConversion));
                    // The download itself stays, since it was never converted.
                    Assert.True(File.Exists(info.OutputFileNameAfterDownloading));
                });
            }
        }

        /// <summary>A page whose player offers 720p, 360p and an audio-only stream of one clip.</summary>
        private static string ServePage(string www)
        {
            // Real H.264/AAC encodes at two frame sizes, so ffprobe can tell by width and height
            // which one was downloaded; sound.m4a has no video stream (-vn).
            TestEnvironment.MakeMedia(www, "v720.mp4", "-vf scale=1280:720 -c:v libx264 -pix_fmt yuv420p -c:a aac");
            TestEnvironment.MakeMedia(www, "v360.mp4", "-vf scale=640:360 -c:v libx264 -pix_fmt yuv420p -c:a aac");
            TestEnvironment.MakeMedia(www, "sound.m4a", "-vn -c:a aac");
            // One video element lists all three files as sources; the tests expect detection to
            // offer them as 720p, 360p and Audio.
            File.WriteAllText(Path.Combine(www, "page.html"),
                "<html><head><title>Clip</title></head><body><video><source src=\"v720.mp4\"><source src=\"v360.mp4\"><source src=\"sound.m4a\"></video></body></html>");
            return "page.html";
        }

        private static void Click(ToolStripDropDownItem menu, string text)
        {
            // The drop-down is opened before the click and hidden after it, as around a user's
            // click.
            menu.ShowDropDown();
            // Single fails the test when no item, or more than one, has exactly this text.
            ToolStripItem item = menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == text);
            item.PerformClick();
            menu.HideDropDown();
        }

        [Fact]
        public void QualityPickedInTheRowsPresetsMenuIsTheStreamDownloaded()
        {
            string www = TestEnvironment.NewFolder("www");
            string page = ServePage(www);
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(Defs.PN.OutputFolder.ToString(), output);
                    h.Paste(server.BaseUrl + page);
                    DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
                    Assert.NotNull(item);

                    // The row's format menu (Main.RowActions) ends with the presets menu (Main.CultureAndClosing, Main.MenusAndTagging).
                    h.Call("ShowStreamContextMenu", item);
                    // Only the presets menu from this call is used, so the context menu is closed
                    // before that menu is clicked.
                    h.Field<ContextMenuStrip>("contextMenu").Close();
                    Click(h.Field<ToolStripMenuItem>("presetsMenu"), "360p");
                    // Picking 360p stores 2 as DesiredVideoQuality.
                    Assert.Equal(2, h.Settings.getInt(Defs.PN.DesiredVideoQuality.ToString()));

                    h.Call("ProcessDownloads", item);
                    Assert.NotNull(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000));
                    // The saved file is the 640x360 H.264 video with its AAC sound, not the 720p
                    // one.
                    Assert.Equal("h264,video,640,360 aac,audio", Streams(((DliItemInfo)item.UserData).OutputFileNameAfterDownloading));
                });
            }
        }

        [Fact]
        public void ListMenuOffersTheQualitiesTheItemHasAndAudioIsSavedAsAudioOnly()
        {
            string www = TestEnvironment.NewFolder("www");
            string page = ServePage(www);
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(Defs.PN.OutputFolder.ToString(), output);
                    h.Paste(server.BaseUrl + page);
                    DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
                    Assert.NotNull(item);

                    // The list's context menu (Main.ItemAndMenuState, Main.PresetsHistoryImport) lists the quality presets that one of
                    // the selected items has a stream for: no 1080p here.
                    h.List.SelectItem(item);
                    // Rebuilds the menu for the current selection, which is why the item is
                    // selected first.
                    h.Call("UpdateMenuState");
                    var menu = h.Field<ToolStripMenuItem>("optionsMenuItem");
                    // Only qualities the item has a stream for appear, in this order.
                    Assert.Equal(new[] { "720p", "360p", "Audio" }, menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());

                    // The audio stream is downloaded and its sound rewrapped (mmconv.audioConvRaw).
                    Click(menu, "Audio");
                    h.Call("ProcessDownloads", item);
                    Assert.NotNull(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000));
                    Assert.Equal("aac,audio", Streams(((DliItemInfo)item.UserData).OutputFileNameAfterDownloading));
                });
            }
            // The audio download leaves a single file in the output folder.
            Assert.Single(Directory.GetFiles(output));
        }

        [Fact]
        public void EachPresetRowConvertsWithItsPresetAndTheDownloadOnlyRowDoesNot()
        {
            MainHarness.Run(h =>
            {
                IList<Preset> presets = h.Field<PresetCollection>("presetCollection").Presets;
                // Preset e sits at combo row e+1 because of the download-only row ahead of it.
                for (int e = 0; e < presets.Count; e++)
                {
                    // As -presetc e+1 does (Main.UpdateCheckCmdLine SelectPreset).
                    h.Call("SelectPreset", e);
                    // Assert.Same: the exact preset object held in the collection must be the one
                    // selected.
                    Assert.Same(presets[e], h.Call("GetSelectedPreset"));
                    Assert.True(h.Settings.getBool("ConversionNeeded"));
                }
                // Row 0 is download-only and turns ConversionNeeded off again after the loop left
                // it on.
                h.Field<ComboBox>("presetComboBox").SelectedIndex = 0;
                Assert.False(h.Settings.getBool("ConversionNeeded"));
            });
        }
    }
}
