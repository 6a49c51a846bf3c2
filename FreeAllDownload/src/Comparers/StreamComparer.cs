/*
 * Orders stream definitions for sorting, ranking the stream that compares higher on its fields
 * first. Compare picks a rule from the two streams' VideoFormat values and the PreferWidth,
 * PreferAudio and SkipSizeCheck flags, and builds a raw result from the size, height and width
 * helpers. It then flips the sign for the direction stored in sortOrder. The flags can be changed
 * between sorts through their properties.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Comparers
{
    internal partial class StreamComparer : System.Collections.Generic.IComparer<AlnoZa.Utils.VssHelpers.StreamDef>
    {
        /// <summary>
        /// Direction applied to the raw result at the end of Compare; a value other than Ascending
        /// or Descending makes every pair compare as equal.
        /// </summary>
        private SortOrder sortOrder;
        private bool skipSizeCheck;
        private bool preferAudio;
        private bool preferWidth;

        public bool SkipSizeCheck
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return skipSizeCheck;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                skipSizeCheck = value;
            }
        }

        public bool PreferAudio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return preferAudio;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                preferAudio = value;
            }
        }

        public bool PreferWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return preferWidth;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                preferWidth = value;
            }
        }

        /// <summary>
        /// Starts in Descending order with PreferAudio on, so heights are compared by default;
        /// SkipSizeCheck and PreferWidth start false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal StreamComparer()
        {
            LogTrace();
            sortOrder = System.Windows.Forms.SortOrder.Descending;
            PreferAudio = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(AlnoZa.Utils.VssHelpers.StreamDef e, AlnoZa.Utils.VssHelpers.StreamDef m)
        {
            int f = 0;
            // Two audio streams are ranked by size alone, whatever the flags: sizes 5000 and 3000
            // give f=1, which Descending returns as -1, so the larger stream sorts first.
            if (e.VideoFormat == m.VideoFormat && e.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                f = CompareSizes(e, m);
            }
            else if (PreferWidth)
            {
                if (e.VideoFormat == m.VideoFormat)
                {
                    // When both SkipSizeCheck and PreferAudio are set, the height result replaces
                    // the size result rather than only breaking its ties.
                    if (SkipSizeCheck)
                    {
                        f = CompareSizes(e, m);
                    }
                    if (PreferAudio)
                    {
                        f = CompareHeights(e, m);
                    }
                }
                else if ((int)e.VideoFormat > 0 && (int)m.VideoFormat > 0)
                {
                    // Different nonzero formats rank by numeric value: formats 3 and 2 give f=-1,
                    // returned as 1 after negation, so format 2 sorts before format 3.
                    f = ((int)e.VideoFormat > (int)m.VideoFormat) ? -1 : 1;
                }
                else
                {
                    // When e's format is zero, f=-1 becomes 1 after negation, so the zero-format
                    // stream sorts after the other one.
                    f = ((int)e.VideoFormat == 0) ? -1 : 1;
                }
            }
            else
            {
                // Without PreferWidth the format is not compared: height decides, width breaks a
                // height tie, and SkipSizeCheck, checked afterwards, replaces both with the size
                // result.
                if (PreferAudio)
                {
                    f = CompareHeights(e, m);
                    if (f == 0)
                    {
                        f = CompareWidths(e, m);
                    }
                }
                if (SkipSizeCheck)
                {
                    f = CompareSizes(e, m);
                }
            }

            if (sortOrder == System.Windows.Forms.SortOrder.Ascending)
            {
                return f;
            }
            if (sortOrder == System.Windows.Forms.SortOrder.Descending)
            {
                return -f;
            }
            return 0;
        }

        /// <summary>
        /// Each helper returns only -1, 0 or 1, so the negation in Compare cannot overflow.
        /// </summary>
        private static int CompareSizes(AlnoZa.Utils.VssHelpers.StreamDef e, AlnoZa.Utils.VssHelpers.StreamDef m)
        {
            if (e.Size < m.Size)
            {
                return -1;
            }
            if (e.Size > m.Size)
            {
                return 1;
            }
            return 0;
        }

        private static int CompareHeights(AlnoZa.Utils.VssHelpers.StreamDef e, AlnoZa.Utils.VssHelpers.StreamDef m)
        {
            if (e.FrameHeight < m.FrameHeight)
            {
                return -1;
            }
            if (e.FrameHeight > m.FrameHeight)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Used only as the tie-breaker for equal heights in the branch where PreferWidth is off.
        /// </summary>
        private static int CompareWidths(AlnoZa.Utils.VssHelpers.StreamDef e, AlnoZa.Utils.VssHelpers.StreamDef m)
        {
            if (e.FrameWidth < m.FrameWidth)
            {
                return -1;
            }
            if (e.FrameWidth > m.FrameWidth)
            {
                return 1;
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue() { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse() { return false; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogTrace()
        {
        }
    }
}
