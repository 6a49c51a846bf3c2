/*
 * Orders download items for sorting by one field chosen through SortType, in the direction given
 * by SortOrder. Compare reads the item's own Title and Duration directly, and reads the index,
 * size and dates from the DliItemInfo held in each item's UserData. Every field comparison yields
 * -1, 0 or 1, and the direction step then returns it, negates it, or returns 0. Both properties
 * can be changed between sorts and are read on every call.
 */
namespace ItemComparers
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal partial class ItemComparer :
        IComparer<AlnoZa.Utils.DliItem>
    {
        private AlnoZa.Utils.MediaFormatHelper.SortType sortType;
        private SortOrder sortOrder;

        /// <summary>
        /// Defaults give an ascending sort by VideoIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ItemComparer()
        {
            LogTrace();
            SortOrder = SortOrder.Ascending;
            SortType = AlnoZa.Utils.MediaFormatHelper.SortType.ById;
        }

        internal AlnoZa.Utils.MediaFormatHelper.SortType SortType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.sortType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.sortType = value;
            }
        }

        internal SortOrder SortOrder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.sortOrder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.sortOrder = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(AlnoZa.Utils.DliItem e, AlnoZa.Utils.DliItem m)
        {
            int result = 0;
            // The as casts give null when UserData is missing or of another type; the ById, BySize
            // and date cases then throw on member access, and their catch blocks turn that into 0,
            // so such pairs count as equal.
            AlnoZa.Utils.DliItemInfo first = e.UserData as AlnoZa.Utils.DliItemInfo;
            AlnoZa.Utils.DliItemInfo second = m.UserData as AlnoZa.Utils.DliItemInfo;

            switch (SortType)
            {
                case AlnoZa.Utils.MediaFormatHelper.SortType.ById:
                    try
                    {
                        int firstIndex = first.VideoIndex;
                        // For example, VideoIndex values 2 and 5 give -1, so item e sorts first
                        // when ascending.
                        result = firstIndex.CompareTo(second.VideoIndex);
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;
                case AlnoZa.Utils.MediaFormatHelper.SortType.ByTitle:
                    // The string comparison can return any magnitude, so it is clamped to -1, 0 or
                    // 1 here. This case has no try/catch, so a null or non-string title in e
                    // throws out of Compare.
                    int titleOrder = CompareTitles(e.Title, m.Title);
                    if (titleOrder < 0)
                    {
                        result = -1;
                    }
                    else if (titleOrder > 0)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    break;
                case AlnoZa.Utils.MediaFormatHelper.SortType.ByDuration:
                    // A NaN duration fails both tests and lands in the else branch, so it compares
                    // equal to any other duration.
                    double firstDuration = e.Duration;
                    double secondDuration = m.Duration;
                    if (firstDuration < secondDuration)
                    {
                        result = -1;
                    }
                    else if (firstDuration > secondDuration)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    break;
                case AlnoZa.Utils.MediaFormatHelper.SortType.BySize:
                    try
                    {
                        // Size comes from each item's selected format; an exception from
                        // GetSelectedFormat or a null info leaves the result at 0.
                        ulong firstSize = first.GetSelectedFormat().Size;
                        ulong secondSize = second.GetSelectedFormat().Size;
                        if (firstSize < secondSize)
                        {
                            result = -1;
                        }
                        else if (firstSize > secondSize)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;
                case AlnoZa.Utils.MediaFormatHelper.SortType.ByUploadDate:
                    try
                    {
                        // Earlier upload dates order first when ascending; for dates one second
                        // apart, CompareTo gives -1.
                        DateTime uploadDate = first.UploadDate;
                        result = uploadDate.CompareTo(second.UploadDate);
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;
                case AlnoZa.Utils.MediaFormatHelper.SortType.ByDownloadDate:
                    try
                    {
                        // Same scheme as the upload date, using DownloadDate.
                        DateTime downloadDate = first.DownloadDate;
                        result = downloadDate.CompareTo(second.DownloadDate);
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                    break;
                default:
                    // A SortType with no case here makes every pair equal, which leaves order to
                    // the sort algorithm.
                    result = 0;
                    break;
            }

            // Only Ascending and Descending give an ordering; any other SortOrder value returns 0
            // for every pair.
            if (SortOrder == SortOrder.Ascending)
            {
                return result;
            }
            if (SortOrder == SortOrder.Descending)
            {
                return -result;
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogTrace()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue() { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse() {
            return false;
                }

        /// <summary>
        /// Casts both titles to string and uses string.CompareTo, which compares using the current
        /// culture; the Compare method clamps its result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareTitles(object e, object m)
        {
            return ((string)e).CompareTo((string)m);
        }
    }
}
