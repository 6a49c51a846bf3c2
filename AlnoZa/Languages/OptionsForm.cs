namespace AlnoZa.Controls.Languages
{
    /// <summary>Texts of the options dialog (English).</summary>
    public static class OptionsForm
    {
        public static string OutputFolderNotFound { get { return "The output folder cannot be used. The folder shown now will be used instead; press OK again to accept it."; } }
        public static string WarningCaption { get { return "Warning"; } }

        public static string Numbering { get { return "Numbering"; } }
        public static string Title { get { return "Title"; } }
        public static string DownloadDate { get { return "Download date"; } }
        public static string UploadDate { get { return "Upload date"; } }
        public static string Author { get { return "Author"; } }
        public static string ResolutionStandard { get { return "Resolution standard (HD, SD)"; } }

        public static string UseCookiesToolTip { get { return "Use the cookies of your browser for sites where you are logged in"; } }

        public static string CodecAudio { get { return "Audio"; } }
        public static string CodecVideo { get { return "Video"; } }
        public static string CodecPreset { get { return "Preset"; } }

        public static string CheckForUpdatesAutomatically { get { return "Check for updates automatically"; } }
        public static string DoNotCheckForUpdates { get { return "Do not check for updates"; } }

        public static string NoProxy { get { return "No proxy"; } }
        public static string SystemProxy { get { return "Use system proxy settings"; } }
        public static string ManualProxy { get { return "Manual proxy configuration"; } }

        public static string ClearHistoryDaily { get { return "Every day"; } }
        public static string ClearHistoryWeekly { get { return "Every week"; } }
        public static string ClearHistoryEvery20Days { get { return "Every 20 days"; } }
    }
}
