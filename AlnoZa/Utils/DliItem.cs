using System;
using System.Drawing;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One row of the download list: a single media URL or a playlist. What the engine found out
    /// about it is kept in UserData, a DliItemInfo.
    /// </summary>
    public class DliItem
    {
        public enum ItemState
        {
            Ready, PreReady, Opening, Enqueued, Downloading, Paused, Processing, Converting, Completed, Failed, Cancelled
        }

        public enum ItemKind
        {
            Single, Playlist
        }

        public DliItem(string url)
        {
            Url = url;
            State = ItemState.Opening;
            Kind = ItemKind.Single;
            Checked = true;
        }

        public string Url;
        public string Title;
        public string Status;
        public string User;
        public string ThumbnailUrl;
        public Image Thumbnail;
        public string ImagePath;
        public string YTArtworkPath;
        public string EstimatedSize;
        public string SelectedFormat;
        public double Duration;
        public float Progress;
        public bool Checked;
        public bool IsActive;
        public bool IsFailedFatally;
        public int VideoCount;
        public int CheckedVideoCount;
        public object UserData;
        public ItemState State;
        public ItemKind Kind;

        public bool IsMultiItem
        {
            get { return Kind == ItemKind.Playlist; }
        }

        public bool IsEmpty()
        {
            return IsMultiItem && VideoCount == 0;
        }
    }
}
