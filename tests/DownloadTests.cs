using System.IO;
using System.Linq;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class DownloadTests
    {
        [Fact]
        public void BatchModeDownloadsTheServedFileAndExits()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "clip.mp4");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                string log;
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "clip.mp4 -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            string file = Assert.Single(Directory.GetFiles(output));
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(file));
        }

        [Fact]
        public void PageThatEmbedsMediaGivesThatFile()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "embedded.mp4");
            File.WriteAllText(Path.Combine(www, "page.html"), "<html><head><title>A page</title></head><body><video src=\"embedded.mp4\"></video></body></html>");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                string log;
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "page.html -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            string file = Assert.Single(Directory.GetFiles(output));
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(file));
        }

        [Fact]
        public void UnreachableOrNonMediaUrlEndsInFailedRowWithErrorText()
        {
            string www = TestEnvironment.NewFolder("www");
            File.WriteAllText(Path.Combine(www, "plain.html"), "<html><body>no media here</body></html>");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Paste(server.BaseUrl + "missing.mp4");
                    h.Paste(server.BaseUrl + "plain.html");
                    Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("missing.mp4") && i.State == DliItem.ItemState.Failed));
                    DliItem plain = h.WaitForItem(i => i.Url.EndsWith("plain.html") && i.State == DliItem.ItemState.Failed);
                    Assert.NotNull(plain);
                    Assert.False(string.IsNullOrEmpty(((DliItemInfo)plain.UserData).LastErrorMessage));
                });
            }
        }

        [Fact]
        public void PausedDownloadResumesToTheWholeFile()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "slow.mp4", "-c:v libx264 -pix_fmt yuv420p -b:v 800k -c:a aac");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www) { BytesPerSecond = 60000 })
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), output);
                    h.Paste(server.BaseUrl + "slow.mp4");
                    DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
                    Assert.True(item != null, "not ready: " + h.List.Items[0].State);
                    h.Call("ProcessDownloads", item);
                    Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Downloading && i.Progress > 0, 20000) != null, "not downloading: " + item.State);
                    h.Call("UpdateDownloadingItems", item);
                    Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Paused, 20000) != null, "not paused: " + item.State);
                    // As a user would: resume a moment later, once the paused worker has stopped.
                    TestEnvironment.WaitFor(() => false, 1500);
                    h.Call("ResumeDownload", item);
                    Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000) != null, "not completed: " + item.State);
                });
            }
            string file = Assert.Single(Directory.GetFiles(output));
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(file));
        }
    
        [Fact]
        public void UrlFileOnTheCommandLineDownloadsEachUrl()
        {
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "one.mp4");
            TestEnvironment.MakeMedia(www, "two.mp3", "-vn -c:a libmp3lame");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                string urlFile = Path.Combine(TestEnvironment.NewFolder("list"), "urls.txt");
                File.WriteAllText(urlFile, server.BaseUrl + "one.mp4\n" + server.BaseUrl + "two.mp3\n");
                string log;
                int exit = TestEnvironment.RunProgram("-urlfile " + urlFile + " -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            Assert.Equal(2, Directory.GetFiles(output).Length);
        }

        [Fact]
        public void ListAndHistorySurviveARestart()
        {
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "kept.mp4");
            TestEnvironment.MakeMedia(www, "waiting.mp4");
            string data = TestEnvironment.NewFolder("data");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Settings.set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), output);
                    h.Paste(server.BaseUrl + "kept.mp4");
                    DliItem kept = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
                    h.Call("ProcessDownloads", kept);
                    Assert.NotNull(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 30000));
                    h.Paste(server.BaseUrl + "waiting.mp4");
                    Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("waiting.mp4") && i.State == DliItem.ItemState.Ready, 20000));
                }, data);
                MainHarness.Run(h =>
                {
                    // The waiting URL is back in the list; the completed one is in the history.
                    Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("waiting.mp4"), 20000));
                    var store = h.Field<DownloadCore.DownloadQueueStore>("connectionInfo");
                    h.Call("StopProcessing", store);
                    Assert.Contains(store.LoadedItems, i => i.Url.EndsWith("kept.mp4") && i.State == DliItem.ItemState.Completed);
                }, data);
            }
        }
    }
}
