using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.Utils.VssHelpers;

namespace App.Sorting
{
    internal class StreamComparer : IComparer<StreamDef>
    {
        private System.Windows.Forms.SortOrder sortOrder;
        private System.Boolean sortBySize, sortByFrameHeight;
        private System.Boolean sortByVideoFormat;

        public System.Boolean SortBySize
        {
            get { return sortBySize; }
            set { sortBySize = value; }
        }

        public System.Boolean SortByFrameHeight
        {
            get { return sortByFrameHeight; }
            set { sortByFrameHeight = value; }
        }

        public System.Boolean SortByVideoFormat
        {
            get { return sortByVideoFormat; }
            set { sortByVideoFormat = value; }
        }

        internal StreamComparer() {
            SortByFrameHeight = true;
            sortOrder = System.Windows.Forms.SortOrder.Descending;
        }

        public int Compare(StreamDef e, StreamDef m)
        {
            int result = 0;

            bool sameFormat = e.VideoFormat == m.VideoFormat;
            bool isAudio = e.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;

            if (sameFormat && isAudio)
            {
                result = e.Size < m.Size ? -1 : (e.Size > m.Size ? 1 : 0);
            }
            else if (SortByVideoFormat)
            {
                if (!sameFormat || isAudio)
                {
                    if (e.VideoFormat > 0 && m.VideoFormat > 0)
                        result = e.VideoFormat > m.VideoFormat ? -1 : 1;
                    else
                        result = e.VideoFormat == 0 ? -1 : 1;
                }
                else
                {
                    if (SortBySize)
                        result = e.Size < m.Size ? -1 : (e.Size > m.Size ? 1 : 0);

                    if (SortByFrameHeight)
                        result = e.FrameHeight < m.FrameHeight ? -1 : (e.FrameHeight > m.FrameHeight ? 1 : 0);
                }
            }
            else
            {
                if (SortByFrameHeight)
                {
                    if (e.FrameHeight < m.FrameHeight)
                        result = -1;
                    else if (e.FrameHeight > m.FrameHeight)
                        result = 1;
                    else if (e.FrameWidth < m.FrameWidth)
                        result = -1;
                    else if (e.FrameWidth > m.FrameWidth)
                        result = 1;
                    else
                        result = 0;
                }

                if (SortBySize)
                    result = e.Size < m.Size ? -1 : (e.Size > m.Size ? 1 : 0);
            }

            if (sortOrder == System.Windows.Forms.SortOrder.Ascending)
                return result;

            if (sortOrder == System.Windows.Forms.SortOrder.Descending)
                return -result;

            return 0;
        }
    }
}
