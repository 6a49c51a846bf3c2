/*
 * Checks download list persistence on its own. One DownloadQueueStore saves a list into a folder;
 * a fresh one over an empty collection reads it back with LoadSavedState, which yields the URLs
 * still to download through JoinUrls, and LoadQueue, which restores finished items into
 * LoadedItems. Also covers a date saved under a non-Gregorian culture and a folder with no saved
 * state.
 */
using System;
using System.Globalization;
using System.Threading;
using AlnoZa.Controls;
using AlnoZa.Utils;
using DownloadCore;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class DownloadQueueStoreTests
    {
        private static DliItem Item(string url, DliItem.ItemState state)
        {
            // Every item gets a title, an output path and the same fixed download date, so
            // restored values can be compared exactly.
            return new DliItem(url)
            {
                Title = "title of " + url,
                Status = "",
                State = state,
                UserData = new DliItemInfo { OutputFileNameAfterDownloading = "/out/" + url, DownloadDate = new DateTime(2024, 5, 6, 7, 8, 9) },
            };
        }

        [Fact]
        public void SavedListComesBackCompletedKeptReadyPendingFailedDropped()
        {
            string data = TestEnvironment.NewFolder("store");
            var list = new Dl2View.DliItemCollection();
            list.Add(Item("http://h/ready", DliItem.ItemState.Ready));
            list.Add(Item("http://h/done", DliItem.ItemState.Completed));
            list.Add(Item("http://h/failed", DliItem.ItemState.Failed));
            // A row with no state set, unlike the three above.
            list.Add(new DliItem("http://h/opening") { Title = "t" });
            new DownloadQueueStore(list, data).SaveState();

            var restored = new DownloadQueueStore(new Dl2View.DliItemCollection(), data);
            restored.LoadSavedState();
            // Unfinished rows come back as URLs joined by "\n", the opening one and the Ready one;
            // the failed one is not kept.
            Assert.Equal("http://h/opening\nhttp://h/ready", restored.JoinUrls());
            restored.LoadQueue();
            // Only the completed item is restored as an item, keeping its state, title, output
            // path and date.
            DliItem done = Assert.Single(restored.LoadedItems);
            Assert.Equal("http://h/done", done.Url);
            Assert.Equal(DliItem.ItemState.Completed, done.State);
            Assert.Equal("title of http://h/done", done.Title);
            DliItemInfo info = (DliItemInfo)done.UserData;
            Assert.Equal("/out/http://h/done", info.OutputFileNameAfterDownloading);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), info.DownloadDate);
        }

        [Fact]
        public void CompletedDateSavedUnderAnotherCalendarComesBackTheSame()
        {
            string data = TestEnvironment.NewFolder("store");
            var list = new Dl2View.DliItemCollection();
            list.Add(Item("http://h/done", DliItem.ItemState.Completed));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // th-TH uses the Thai Buddhist calendar by default, whose year number differs from the
            // Gregorian one, yet the date must still read back as 2024.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                new DownloadQueueStore(list, data).SaveState();
            }
            finally
            {
                // Restored in finally so later code on this thread keeps its culture even if
                // saving throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var restored = new DownloadQueueStore(new Dl2View.DliItemCollection(), data);
            restored.LoadSavedState();
            restored.LoadQueue();
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), ((DliItemInfo)Assert.Single(restored.LoadedItems).UserData).DownloadDate);
        }

        [Fact]
        public void MissingStateFileLeavesNothingPending()
        {
            var store = new DownloadQueueStore(new Dl2View.DliItemCollection(), TestEnvironment.NewFolder("empty"));
            store.LoadSavedState();
            // With no saved file, JoinUrls gives null and nothing is loaded.
            Assert.Null(store.JoinUrls());
            Assert.Empty(store.LoadedItems);
        }
    }
}
