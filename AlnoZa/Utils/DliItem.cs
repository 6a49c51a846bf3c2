using System;
using System.Drawing;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One row of the download list: a single media URL or a playlist. What the engine found out
    /// about it is kept in UserData, a DliItemInfo.
    /// </summary>
    public partial class DliItem
    {
        public enum ItemState
        {
            Ready, PreReady, Opening, Enqueued, Downloading, Paused, Processing, Converting, Completed, Failed, Cancelled
        }

        public enum ItemKind
        {
            Video, File, Playlist
        }

        public DliItem(string url)
        {
            Url = url;
            State = ItemState.Opening;
            Kind = ItemKind.Video;
            Checked = true;
        }

        public DliItem(ItemKind kind) : this((string)null)
        {
            Kind = kind;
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
        public int Duration;
        public float Progress;
        public bool Checked;
        public bool IsActive;
        public bool IsFailedFatally;
        /// <summary>Set while a verification page for the item is open in the browser.</summary>
        public bool CaptchaDlgIsShown;
        public int VideoCount;
        public int CheckedVideoCount;
        public object UserData;
        public ItemState State;
        public ItemKind Kind;

        public bool IsMultiItem
        {
            get { return Kind == ItemKind.Playlist; }
        }

        /// <summary>Raised after the user gave the item a new title; the lists showing it pass it on.</summary>
        public event EventHandler TitleEdited;

        /// <summary>Lets the user type a new title for the row.</summary>
        public void EditTitle()
        {
            string title = Microsoft.VisualBasic.Interaction.InputBox("", "", Title);
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
                if (TitleEdited != null)
                {
                    TitleEdited(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>A playlist whose entries are not there yet: one that failed has none to wait for.</summary>
        public bool IsEmpty()
        {
            return IsMultiItem && VideoCount == 0 && State != ItemState.Failed;
        }
    }
}
