/*
 * Maps file extensions to the engine's WebMediaFormatType and back, and holds the sort kinds and
 * the popular-list entry type with its picture resource names. The two mappings are not inverses:
 * several extensions share one format, and the reverse gives a single chosen extension per format.
 */
using System;
using AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    /// <summary>Media formats by file extension, the list sort kinds and the popular list's entries.</summary>
    public static partial class MediaFormatHelper
    {
        public enum SortType { ById, ByTitle, ByDuration, BySize, ByUploadDate, ByDownloadDate }

        /// <summary>The resource names of the popular list's pictures.</summary>
        public const string POPULAR_LIST_YOU_TUBE_HISTORY_IMAGE = "youtube_history";
        public const string POPULAR_LIST_YOU_TUBE_EXPLORE_IMAGE = "youtube_explore";
        public const string POPULAR_LIST_YOU_TUBE_TOPLIST_WORLDWIDE_TOP_IMAGE = "youtube_worldwide_top";
        public const string POPULAR_LIST_YOU_TUBE_TOPLIST_MUSIC_TOP_IMAGE = "youtube_music_top";
        public const string POPULAR_LIST_YOU_TUBE_TOPLIST_RECENTLY_IMAGE = "youtube_recently";
        public const string POPULAR_LIST_YOU_TUBE_TOPLIST_TRENDING_IMAGE = "youtube_trending";

        public enum PopularListCategory { None, Latest, LatestFunny }

        /// <summary>
        /// One popular-list entry: a page URL, its title, a group number, a category, and one of
        /// the POPULAR_LIST_ picture names.
        /// </summary>
        public class PopularListItem
        {
            public PopularListItem(string url, string title, uint groupId, PopularListCategory category, string imageResourceName)
            {
                Url = url;
                Title = title;
                GroupId = groupId;
                Category = category;
                ImageResourceName = imageResourceName;
            }

            public string Url;
            public string Title;
            public uint GroupId;
            public PopularListCategory Category;
            public string ImageResourceName;
        }

        public static WebMediaFormatType GetFormatByExt(string ext)
        {
            // Null becomes empty, every leading dot is cut and case is ignored, so ".MKV", "mkv"
            // and "..mkv" all give WEBM; null or empty gives UNKNOWN.
            switch ((ext ?? "").TrimStart('.').ToLowerInvariant())
            {
                case "mp4": case "m4v": case "mov": return WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4;
                case "flv": return WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV;
                case "webm": case "mkv": return WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM;
                case "3gp": return WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP;
                case "jpg": case "jpeg": return WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG;
                // All audio extensions collapse into one format, so the original extension is
                // lost: "mp3" gives AUDIO, which fileExtensionByFormat turns into ".m4a".
                case "mp3": case "m4a": case "aac": case "ogg": case "opus": case "wav": return WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
                default: return WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
            }
        }

        public static string fileExtensionByFormat(WebMediaFormatType format)
        {
            switch (format)
            {
                // VIDEO_ONLY has no extension of its own and maps to .mp4.
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4: case WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY: return ".mp4";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV: return ".flv";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM: return ".webm";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP: return ".3gp";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG: return ".jpg";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO: return ".m4a";
                // UNKNOWN and any format not listed give an empty string, with no dot.
                default: return "";
            }
        }
    }
}
