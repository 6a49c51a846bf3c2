namespace AlnoZa.YouTubeResources
{
    /// <summary>The program's texts that its code names.</summary>
    public static class Strings
    {
        public static string NoVideoToDownload { get { return "No video to download"; } }
        public static string DownloadingError { get { return "Downloading error"; } }
        public static string ConversionError { get { return "Conversion error"; } }
    }
}
