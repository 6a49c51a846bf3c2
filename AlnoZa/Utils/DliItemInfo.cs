using System;
using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// What is known of one DliItem: the engine's job id, the detected streams and the chosen one,
    /// the output files, the error and, for a playlist, its entries.
    /// </summary>
    public class DliItemInfo
    {
        public DliItemInfo()
        {
            SubItems = new List<DliItem>();
            CheckedSubItems = new List<DliItem>();
            StreamDefs = new List<VssHelpers.StreamDef>();
            DownloadDate = DateTime.Now;
        }

        public uint Id;
        public uint ParentId;
        public int UrlType;
        public int VideoIndex;
        public bool BelongsToPlaylist;
        public bool InfoDetectedSuccessfully;
        public bool FullDownloadMode;
        public int ItemsReadyToDownload;
        public List<DliItem> SubItems;
        public List<DliItem> CheckedSubItems;
        public List<VssHelpers.StreamDef> StreamDefs;
        public ulong SelectedItemFileId;
        public string DefaultFormatForPlaylist;
        public string OutputFolder;
        public string OutputFileNameAfterDownloading;
        public string OutputFileNameAfterConversion;
        public uint LastError;
        public string LastErrorMessage;
        public DateTime DownloadDate;
        public DateTime UploadDate;
        public string UploadDateStr;
        public DateTime StartDownloadTime;

        public void AddSubItem(DliItem item, bool isChecked)
        {
            SubItems.Add(item);
            if (isChecked)
            {
                CheckedSubItems.Add(item);
            }
        }

        public VssHelpers.StreamDef GetSelectedFormat()
        {
            return VssHelpers.GetStreamDefById(StreamDefs, SelectedItemFileId);
        }
    }
}
