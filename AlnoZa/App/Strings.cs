using System.Collections.Generic;

namespace AlnoZa.Resources.Linguist.App
{
    /// <summary>The keys of the program's Linguist texts.</summary>
    public static class StringsDefs
    {
        public const string HardwareEncoding = "title.hardware_encoding";
    }

    /// <summary>The program's Linguist texts by key (English). A key without a text is returned as it is.</summary>
    public static class Strings
    {
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { StringsDefs.HardwareEncoding, "Hardware encoding" },
            { "title.download_mp4_video", "Download MP4 video when available" },
            { "title.download_flv_video", "Download FLV video when available" },
            { "title.download_3gp_video", "Download 3GP video when available" },
            { "title.download_webm_video", "Download WEBM video when available" },
        };

        public static string GetString(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
