using System;
using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// What is known of one DliItem: the engine's job id, the detected streams and the chosen one,
    /// the output files, the error and, for a playlist, its entries.
    /// </summary>
    public partial class DliItemInfo
    {
        public DliItemInfo()
        {
            SubItems = new List<DliItem>();
            StreamDefs = new List<VssHelpers.StreamDef>();
            DownloadDate = DateTime.Now;
        }

        public uint Id;
        public uint ParentId;
        public ulong ConversionId;
        public int UrlType;
        public int UrlSubtype;
        public int OriginalUrlSubtype;
        public string OriginalUrl;
        public int VideoIndex;
        public bool BelongsToPlaylist;
        public bool InfoDetectedSuccessfully;
        public bool FullDownloadMode;
        public bool ItemsReadyToDownload;
        public List<DliItem> SubItems;
        public List<VssHelpers.StreamDef> StreamDefs;
        public ulong SelectedItemFileId;
        public int DefaultFormatForPlaylist;
        public string OutputFolder;
        public string OutputFileNameAfterDownloading;
        public string OutputFileNameAfterConversion;
        public uint LastError;
        public string LastErrorMessage;
        public DateTime DownloadDate;
        public DateTime UploadDate;
        public string UploadDateStr;
        public DateTime StartDownloadTime;
        public DateTime StartConversionTime;
        public TimeSpan DownloadTime;
        public TimeSpan ConversionTime;
        /// <summary>KB/s, as the download helper estimates it.</summary>
        public double DownloadSpeed;

        public void AddSubItem(DliItem item)
        {
            SubItems.Add(item);
        }

        /// <summary>The playlist entries the user keeps ticked.</summary>
        public List<DliItem> CheckedSubItems
        {
            get { return SubItems.FindAll(item => item.Checked); }
        }

        private static DliItemInfo InfoOf(DliItem item)
        {
            return item.UserData as DliItemInfo;
        }

        /// <summary>Seconds of the ticked entries.</summary>
        public double SelectedVideosDuration
        {
            get
            {
                double duration = 0;
                foreach (DliItem item in CheckedSubItems)
                {
                    duration += item.Duration;
                }
                return duration;
            }
        }

        /// <summary>Seconds of all entries.</summary>
        public double TotalDuration
        {
            get
            {
                double duration = 0;
                foreach (DliItem item in SubItems)
                {
                    duration += item.Duration;
                }
                return duration;
            }
        }

        /// <summary>Bytes of the ticked entries' chosen streams.</summary>
        public ulong SelectedVideosSize
        {
            get
            {
                ulong size = 0;
                foreach (DliItem item in CheckedSubItems)
                {
                    if (InfoOf(item) != null)
                    {
                        size += InfoOf(item).TotalSize;
                    }
                }
                return size;
            }
        }

        /// <summary>Bytes of the chosen stream, or of the ticked entries for a playlist.</summary>
        public ulong TotalSize
        {
            get
            {
                VssHelpers.StreamDef selected = StreamDefs != null ? GetSelectedFormat() : null;
                return selected != null ? selected.Size : SelectedVideosSize;
            }
        }

        /// <summary>True when every ticked entry has its streams detected.</summary>
        public bool CheckedItemsReadyToDownload
        {
            get { return CheckedSubItems.TrueForAll(item => InfoOf(item) != null && InfoOf(item).ItemsReadyToDownload); }
        }

        /// <summary>The largest audio stream, or null.</summary>
        public VssHelpers.StreamDef GetBestAudioStream()
        {
            VssHelpers.StreamDef best = null;
            foreach (VssHelpers.StreamDef stream in GetAudioStreams())
            {
                if (best == null || stream.Size > best.Size)
                {
                    best = stream;
                }
            }
            return best;
        }

        public VssHelpers.StreamDef GetSelectedFormat()
        {
            return VssHelpers.GetStreamDefById(StreamDefs, SelectedItemFileId);
        }
    }
}
