/*
 * Checks core helper rules against fixed inputs: how engine error codes map to the program's
 * internal codes, how StreamComparer orders video and audio streams, and how ItemComparer sorts
 * items by title and by download date.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.dlhpr_extern;
using FreeAllDownload;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// The first five codes pass through unchanged; 1004, 1005 and the unlisted 77 all become
        /// 1, 3000 becomes 3001 and 100025 becomes 4003.
        /// </summary>
        [Theory]
        [InlineData(0u, 0u)]
        [InlineData(1002u, 1002u)]
        [InlineData(404u, 404u)]
        [InlineData(12002u, 12002u)]
        [InlineData(104000u, 104000u)]
        [InlineData(1004u, 1u)]
        [InlineData(1005u, 1u)]
        [InlineData(3000u, 3001u)]
        [InlineData(4001u, 4001u)]
        [InlineData(100025u, 4003u)]
        [InlineData(77u, 1u)]
        public void ComponentErrorToInternalErrorMapsEngineCodes(uint engine, uint expected)
        {
            Assert.Equal(expected, VssErrCodes.ComponentErrorToInternalError(engine));
        }

        /// <summary>
        /// Builds a stream with only format, frame size and byte size set; other fields keep their
        /// defaults.
        /// </summary>
        private static VssHelpers.StreamDef Stream(WebMediaFormatType format, uint width, uint height, ulong size)
        {
            return new VssHelpers.StreamDef { VideoFormat = format, FrameWidth = width, FrameHeight = height, Size = size };
        }

        [Fact]
        public void StreamComparerPutsTheBestStreamFirst()
        {
            var small = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, 640, 360, 900);
            var wide = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, 1280, 720, 100);
            var narrow = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, 960, 720, 100);
            // Byte sizes run opposite to frame sizes, so the expected order shows that frame
            // dimensions outrank size for video: 1280x720, then 960x720, then 640x360 despite its
            // 900 bytes.
            var list = new List<VssHelpers.StreamDef> { small, narrow, wide };
            list.Sort(new Comparers.StreamComparer());
            Assert.Equal(new[] { wide, narrow, small }, list);

            // Audio streams have no frame, so the larger one (500 bytes against 50) must come
            // first.
            var bigAudio = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO, 0, 0, 500);
            var smallAudio = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO, 0, 0, 50);
            var audio = new List<VssHelpers.StreamDef> { smallAudio, bigAudio };
            audio.Sort(new Comparers.StreamComparer());
            Assert.Same(bigAudio, audio[0]);
        }

        [Fact]
        public void StreamComparerByFormatPutsUnknownLast()
        {
            // The unknown stream has the largest frame, yet it must still sort after both known
            // formats when width is preferred.
            var unknown = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN, 1920, 1080, 1);
            var flv = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV, 320, 240, 1);
            var mp4 = Stream(WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, 320, 240, 1);
            var list = new List<VssHelpers.StreamDef> { unknown, flv, mp4 };
            list.Sort(new Comparers.StreamComparer { PreferWidth = true });
            Assert.Same(unknown, list[2]);
        }

        [Fact]
        public void ItemComparerSortsByTitleAndByDownloadDate()
        {
            var b = new DliItem("u2") { Title = "b", UserData = new DliItemInfo { DownloadDate = new DateTime(2020, 1, 1) } };
            var a = new DliItem("u1") { Title = "a", UserData = new DliItemInfo { DownloadDate = new DateTime(2021, 1, 1) } };
            var plain = new DliItem("u3") { Title = "c" };
            var list = new List<DliItem> { b, a };
            var comparer = new ItemComparers.ItemComparer { SortType = MediaFormatHelper.SortType.ByTitle };
            list.Sort(comparer);
            Assert.Equal(new[] { a, b }, list);

            // In descending date order, a (2021) comes before b (2020), so the expected order
            // matches the title sort.
            comparer.SortType = MediaFormatHelper.SortType.ByDownloadDate;
            comparer.SortOrder = SortOrder.Descending;
            list.Sort(comparer);
            Assert.Equal(new[] { a, b }, list);
            // An item without detection info compares equal rather than throwing.
            Assert.Equal(0, comparer.Compare(plain, a));
        }
    }
}
