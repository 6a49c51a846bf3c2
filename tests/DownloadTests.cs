/*
 * Drives the downloader end to end against local HTTP content. Each test creates its files in a
 * fresh folder and serves them with LocalServer. It then either runs the program in batch mode
 * through TestEnvironment.RunProgram with -output and -exit, or drives the main window in-process
 * through MainHarness: it pastes URLs, waits for rows to reach a state and invokes private methods
 * by name. Most tests end by comparing the single saved file with the served one through
 * MediaDigest. LocalProxy, a small forwarding HTTP proxy, lets the proxy test show that requests
 * really went through the system proxy setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlnoZa.AppFxApi;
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
                // Each run gets its own fresh data folder, so no list or settings from an earlier
                // run carry over. The captured log becomes the failure message when the exit code
                // is not 0.
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "clip.mp4 -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            // Assert.Single checks that exactly one file was written to the new, empty output
            // folder and returns its path. The digest comparison then ties that file to the served
            // clip.
            string file = Assert.Single(Directory.GetFiles(output));
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(file));
        }

        [Fact]
        public void PageThatEmbedsMediaGivesThatFile()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "embedded.mp4");
            // The page names the clip only through a relative src on a video tag, so the saved
            // file has to come from resolving embedded.mp4 against the page URL.
            File.WriteAllText(Path.Combine(www, "page.html"), "<html><head><title>A page</title></head><body><video src=\"embedded.mp4\"></video></body></html>");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www))
            {
                string log;
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "page.html -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            // Exactly one file must appear, so the page's HTML is not saved alongside the clip.
            string file = Assert.Single(Directory.GetFiles(output));
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(file));
        }

        [Fact]
        public void UnreachableOrNonMediaUrlEndsInFailedRowWithErrorText()
        {
            string www = TestEnvironment.NewFolder("www");
            // The page has no media at all, and missing.mp4 is never created, so neither URL has
            // anything to download.
            File.WriteAllText(Path.Combine(www, "plain.html"), "<html><body>no media here</body></html>");
            using (var server = new LocalServer(www))
            {
                MainHarness.Run(h =>
                {
                    h.Paste(server.BaseUrl + "missing.mp4");
                    h.Paste(server.BaseUrl + "plain.html");
                    // Both URLs are pasted before either is waited on, and each wait matches its
                    // row by URL suffix, so the order in which the two rows fail does not matter.
                    Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("missing.mp4") && i.State == DliItem.ItemState.Failed));
                    DliItem plain = h.WaitForItem(i => i.Url.EndsWith("plain.html") && i.State == DliItem.ItemState.Failed);
                    Assert.NotNull(plain);
                    // UserData carries the DliItemInfo for the row. A failed row must keep a
                    // non-empty error text, not just the Failed state.
                    Assert.False(string.IsNullOrEmpty(((DliItemInfo)plain.UserData).LastErrorMessage));
                });
            }
        }

        /// <summary>Pastes the URL, starts its download into the folder and waits until bytes arrive.</summary>
        private static DliItem StartDownload(MainHarness h, string url, string output)
        {
            // The output folder is stored in the settings before the paste, ahead of the
            // ProcessDownloads call that writes the file.
            h.Settings.set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), output);
            h.Paste(url);
            // The wait takes the first row that is Ready. Callers paste one URL into an empty
            // list, so this is the row just pasted, and Items[0] in the failure message refers to
            // it as well.
            DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
            Assert.True(item != null, "not ready: " + h.List.Items[0].State);
            h.Call("ProcessDownloads", item);
            // Progress above 0 means the transfer is under way, so whatever the caller does next
            // happens midway through the download, with partial data already received.
            Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Downloading && i.Progress > 0, 20000) != null, "not downloading: " + item.State);
            return item;
        }

        [Fact]
        public void PausedDownloadResumesToTheWholeFile()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "slow.mp4", "-c:v libx264 -pix_fmt yuv420p -b:v 800k -c:a aac");
            string output = TestEnvironment.NewFolder("out");
            // The test relies on the BytesPerSecond limit keeping the transfer slow, so the
            // download is still running when it is paused or when the window is closed.
            using (var server = new LocalServer(www) { BytesPerSecond = 60000 })
            {
                MainHarness.Run(h =>
                {
                    DliItem item = StartDownload(h, server.BaseUrl + "slow.mp4", output);
                    // UpdateDownloadingItems is invoked with the running item, and the next wait
                    // expects that item to reach Paused. No other step in the test requests the
                    // pause.
                    h.Call("UpdateDownloadingItems", item);
                    Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Paused, 20000) != null, "not paused: " + item.State);
                    // As a user would: resume a moment later, once the paused worker has stopped.
                    TestEnvironment.WaitFor(() => false, 1500);
                    // ResumeDownload has to bring the same row to Completed. The digest check
                    // after the harness ends shows that the resumed bytes and the earlier ones
                    // make up the whole file.
                    h.Call("ResumeDownload", item);
                    Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000) != null, "not completed: " + item.State);
                });
            }
            string file = Assert.Single(Directory.GetFiles(output));
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(file));
        }
    
        [Fact]
        public void ClosingToTheTrayHidesTheWindowAndTheDownloadGoesOn()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "slow.mp4", "-c:v libx264 -pix_fmt yuv420p -b:v 800k -c:a aac");
            string output = TestEnvironment.NewFolder("out");
            using (var server = new LocalServer(www) { BytesPerSecond = 60000 })
            {
                MainHarness.Run(h =>
                {
                    DliItem item = StartDownload(h, server.BaseUrl + "slow.mp4", output);
                    // The minimize-to-tray option, as Init reads it from MinimizeToSystemTray.
                    var tray = typeof(Main).GetField("MinimizeToTray", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    // MinimizeToTray is private, so it is set by reflection on the live form. With
                    // it true, Close must only hide the window, and the download has to keep
                    // running to Completed.
                    tray.SetValue(h.Main, true);
                    h.Main.Close();
                    Assert.False(h.Main.Visible);
                    // The outcome is kept in a local and the field is reset before the assertion,
                    // so the form stops hiding on close even when the download did not complete.
                    bool completed = h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000) != null;
                    tray.SetValue(h.Main, false);
                    Assert.True(completed, "not completed: " + item.State);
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
                // The file has one URL per line with a trailing newline. It lists an mp4 and an
                // mp3, and each must yield its own file.
                File.WriteAllText(urlFile, server.BaseUrl + "one.mp4\n" + server.BaseUrl + "two.mp3\n");
                string log;
                int exit = TestEnvironment.RunProgram("-urlfile " + urlFile + " -output " + output + " -exit", TestEnvironment.NewFolder("data"), out log);
                Assert.True(exit == 0, log);
            }
            // Only the count is checked: two URLs in the list file give two files in the shared
            // output folder.
            Assert.Equal(2, Directory.GetFiles(output).Length);
        }

        [Fact]
        public void ListAndHistorySurviveARestart()
        {
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "kept.mp4");
            TestEnvironment.MakeMedia(www, "waiting.mp4");
            // The same data folder is passed to both harness runs below, which is what makes the
            // second run a restart of the first.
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
                    // kept.mp4 finishes before waiting.mp4 is pasted, so when the first run ends
                    // one row is Completed and the other is only Ready.
                    Assert.NotNull(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 30000));
                    h.Paste(server.BaseUrl + "waiting.mp4");
                    Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("waiting.mp4") && i.State == DliItem.ItemState.Ready, 20000));
                }, data);
                MainHarness.Run(h =>
                {
                    // The waiting URL is back in the list; the completed one is in the history.
                    Assert.NotNull(h.WaitForItem(i => i.Url.EndsWith("waiting.mp4"), 20000));
                    // connectionInfo is read by field name as the DownloadQueueStore, and
                    // StopProcessing is invoked on it before its LoadedItems are inspected. The
                    // completed kept.mp4 has to be among them, while only waiting.mp4 is expected
                    // back in the list.
                    var store = h.Field<DownloadCore.DownloadQueueStore>("connectionInfo");
                    h.Call("StopProcessing", store);
                    Assert.Contains(store.LoadedItems, i => i.Url.EndsWith("kept.mp4") && i.State == DliItem.ItemState.Completed);
                }, data);
            }
        }

        [Fact]
        public void EmptyingTheListSavesTheSettings()
        {
            MainHarness.Run(h =>
            {
                // appRoamingPath is read from the form by field name. The test expects
                // settings.xml in that folder.
                string settings = Path.Combine(h.Field<string>("appRoamingPath"), "settings.xml");
                string folder = TestEnvironment.NewFolder("chosen");
                h.Settings.set(Defs.PN.OutputFolder.ToString(), folder);
                // The test never serves this URL. The row exists only so that there is something
                // to clear below.
                h.Paste("http://127.0.0.1:9/gone.mp4");
                // Before clearing, the file must not yet hold the chosen folder. This way the
                // later check shows that emptying the list is what saved it.
                Assert.False(File.Exists(settings) && File.ReadAllText(settings).Contains(folder));
                h.Call("ClearSelectedItems", null, EventArgs.Empty);
                Assert.Empty(h.List.Items.ToArray());
                // The file is polled for up to 5000 ms because the save may land shortly after the
                // call. Once it has, the autosave timer must be disabled.
                Assert.True(TestEnvironment.WaitFor(() => File.Exists(settings) && File.ReadAllText(settings).Contains(folder), 5000), "the settings were not saved");
                Assert.False(h.Field<System.Windows.Forms.Timer>("autoSaveTimer").Enabled);
            });
        }

        [Fact]
        public void PastedFileLinkIsWarnedAboutAndNotAdded()
        {
            MainHarness.Run(h =>
            {
                string web = "http://127.0.0.1:9/beside.mp4";
                // Both links are pasted as one space-separated text. DialogCatcher runs the paste
                // and returns the text of every dialog shown meanwhile.
                List<string> seen = DialogCatcher.Run(h.Main, () => h.Paste("file:///tmp/clip.mp4 " + web));
                Assert.Contains(seen, d => d.Contains("File urls are not supported") && d.Contains("file:///tmp/clip.mp4"));
                // The sequence must be exactly the web link, so the file: link produced a warning
                // but no row.
                Assert.Equal(new[] { web }, h.List.Items.ToArray().Select(i => i.Url));
            });
        }

        [Fact]
        public void SystemProxyCarriesTheDownloads()
        {
            string www = TestEnvironment.NewFolder("www");
            string clip = TestEnvironment.MakeMedia(www, "clip.mp4");
            string output = TestEnvironment.NewFolder("out");
            // The choice as the options keep it and share with the maker's other programs.
            string key = Programs.GetRegKey(Programs.ID.FreeStudio);
            // The previous value is read first, with 0 when none is stored, so the finally block
            // can put it back.
            int before = Regedit.ReadInt(false, key, Defs.CommonPN.UseProxy.ToString(), 0);
            using (var server = new LocalServer(www))
            using (var proxy = new LocalProxy())
            {
                // A name that only the proxy knows (a proxy is never asked for 127.0.0.1 itself).
                string url = server.BaseUrl.Replace("127.0.0.1", "media.test") + "clip.mp4";
                // http_proxy is set for this process only and points at the proxy's port. Together
                // with the SystemProxy choice written next, the program is expected to route the
                // download through it.
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + proxy.Port);
                Regedit.WriteValue(false, key, Defs.CommonPN.UseProxy.ToString(), (int)NetUtils.ProxyConfiguration.SystemProxy);
                try
                {
                    MainHarness.Run(h =>
                    {
                        h.Settings.set(Defs.PN.OutputFolder.ToString(), output);
                        h.Paste(url);
                        DliItem item = h.WaitForItem(i => i.State == DliItem.ItemState.Ready, 20000);
                        Assert.True(item != null, "not ready: " + h.List.Items[0].State);
                        h.Call("ProcessDownloads", item);
                        Assert.True(h.WaitForItem(i => i.State == DliItem.ItemState.Completed, 60000) != null, "not completed: " + item.State);
                    });
                }
                finally
                {
                    // Both changes are undone in finally, so a failed run leaves neither the
                    // process environment nor the stored proxy choice changed.
                    Environment.SetEnvironmentVariable("http_proxy", null);
                    Regedit.WriteValue(false, key, Defs.CommonPN.UseProxy.ToString(), before);
                }
                // The proxy records the absolute URL of every request it relays, so finding url
                // there shows the download went through it.
                Assert.Contains(url, proxy.Asked);
            }
            Assert.Equal(TestEnvironment.MediaDigest(clip), TestEnvironment.MediaDigest(Assert.Single(Directory.GetFiles(output))));
        }

        /// <summary>
        /// An HTTP proxy on 127.0.0.1 that passes each request on to the same port of this machine,
        /// whatever host it names, and keeps the addresses asked.
        /// </summary>
        private sealed class LocalProxy : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Port reads back after Start.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Connection threads add to this list concurrently, so every Add is made under a lock
            /// on the list itself.
            /// </summary>
            public readonly List<string> Asked = new List<string>();

            public LocalProxy()
            {
                listener.Start();
                // The accept loop runs on a background thread and ends when Dispose stops the
                // listener: AcceptTcpClient then throws a SocketException, which is swallowed.
                // Each connection is served on its own background thread.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            TcpClient client = listener.AcceptTcpClient();
                            new Thread(() => Forward(client)) { IsBackground = true }.Start();
                        }
                    }
                    catch (SocketException)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public int Port
            {
                get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
            }

            private void Forward(TcpClient client)
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder head = new StringBuilder();
                    // The head is read one byte at a time up to the blank line that ends it, so no
                    // byte past the head is consumed. A connection that closes before that returns
                    // with no answer.
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        int b = stream.ReadByte();
                        if (b < 0)
                            return;
                        head.Append((char)b);
                    }
                    string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] request = lines[0].Split(' ');
                    Uri url = new Uri(request[1]);
                    lock (Asked)
                    {
                        Asked.Add(url.AbsoluteUri);
                    }
                    // Passed on as HTTP/1.0 with the connection closed after the answer, which is copied back as it comes.
                    StringBuilder sent = new StringBuilder(request[0] + " " + url.PathAndQuery + " HTTP/1.0\r\n");
                    foreach (string line in lines.Skip(1).Where(l => !l.StartsWith("Connection:", StringComparison.OrdinalIgnoreCase) && !l.StartsWith("Proxy-", StringComparison.OrdinalIgnoreCase) && !l.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)))
                    {
                        sent.Append(line + "\r\n");
                    }
                    byte[] bytes = Encoding.ASCII.GetBytes(sent.Append("Host: 127.0.0.1:" + url.Port + "\r\nConnection: close\r\n\r\n").ToString());
                    using (TcpClient server = new TcpClient("127.0.0.1", url.Port))
                    {
                        server.GetStream().Write(bytes, 0, bytes.Length);
                        server.GetStream().CopyTo(stream);
                    }
                }
            }

            public void Dispose()
            {
                // Stopping the listener ends the accept loop. Connections already being forwarded
                // finish on their own threads.
                listener.Stop();
            }
        }
    }
}
