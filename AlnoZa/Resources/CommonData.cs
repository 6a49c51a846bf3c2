/*
 * Holds fixed English interface texts as static read-only properties, each returning the same
 * literal on every call, plus two nested classes of string constants: log messages, and names that
 * code uses to find a control and a resource set. The class is partial, so texts declared in other
 * files belong to the same CommonData. DownloadCompleteForm, for example, takes its caption from
 * Information.
 */
namespace AlnoZa.Resources
{
    /// <summary>Texts shared by the maker's programs (English), and the names its code looks up.</summary>
    public static partial class CommonData
    {
        /// <summary>
        /// Because these are properties, callers read each text at run time instead of having it
        /// copied into their own code, as a const would be.
        /// </summary>
        public static string ANewVersionIsAvailable { get { return "A new version is available"; } }
        public static string BeAbleSetTagsAfterDownloadComplete { get { return "Be able set tags after download complete"; } }
        public static string BestQuality { get { return "Best quality"; } }
        /// <summary>
        /// {0} is a composite format placeholder, filled by string.Format with the value put after
        /// "for".
        /// </summary>
        public static string BuyJustFor_template { get { return "Buy just for {0}"; } }
        public static string CantFindTags { get { return "Cant find tags"; } }
        public static string Confirm { get { return "Confirm"; } }
        public static string ConnectionError { get { return "Connection error"; } }
        public static string ConversionCompleteSuccessful { get { return "Conversion complete successful"; } }
        public static string ConversionError { get { return "Conversion error"; } }
        public static string CopyLinkPasteHere { get { return "Copy link paste here"; } }
        public static string DVDVideoCreation { get { return "DVD video creation"; } }
        public static string DirectoryNotWritable { get { return "Directory not writable"; } }
        public static string DontAskAgain { get { return "Dont ask again"; } }
        public static string DontAskAgain_EnableInOptions { get { return "Dont ask again_enable in options"; } }
        public static string DownloadItNow { get { return "Download it now"; } }
        public static string Information { get { return "Information"; } }
        public static string LicenseHasExpired { get { return "License has expired"; } }
        public static string Of { get { return "Of"; } }
        public static string PlayDownloadedAudioFile { get { return "Play downloaded audio file"; } }
        public static string PlayDownloadedVideo { get { return "Play downloaded video"; } }
        public static string Playlist { get { return "Playlist"; } }
        public static string PremiumMembership { get { return "Premium membership"; } }
        public static string RegLimitExceeded { get { return "Reg limit exceeded"; } }
        public static string RegistrationIsComplete { get { return "Registration is complete"; } }
        public static string SystemError { get { return "System error"; } }
        public static string ThereIsNewVersion { get { return "There is new version"; } }
        public static string UpdateCheckFailed { get { return "Update check failed"; } }
        public static string VersionIsUpToDate { get { return "Version is up to date"; } }
        public static string Video { get { return "Video"; } }
        public static string VideoAlreadyInList { get { return "Video already in list"; } }
        public static string Videos { get { return "Videos"; } }
        public static string Warning { get { return "Warning"; } }
        public static string WrongActivationKey { get { return "Wrong activation key"; } }

        /// <summary>Log lines of the plug-in.</summary>
        public static class Log
        {
            /// <summary>
            /// These are const, so their values are copied into calling code when it is compiled;
            /// changing one requires rebuilding the callers.
            /// </summary>
            public const string CONFIGURE_EXTENDER = "configure extender";
            public const string EXTENDER_ACTION_EXCEPTION = "extender action exception";
            public const string EXTENDER_CONFIG_FINISHED = "extender config finished";
            public const string FILTERING_PRESETS = "filtering presets";
            /// <summary>
            /// Ends with a colon and a space, so text can be appended directly.
            /// </summary>
            public const string INVOKE_EXTENDER_ACTION = "invoke extender action: ";
            public const string INVOKE_EXTENDER_ACTION_2 = "invoke extender action 2";
            public const string MODIFYING_FORM = "modifying form";
            public const string MODIFYING_FORM_FINISHED = "modifying form finished";
            public const string RELOADING_CATEGORIES = "reloading categories";
            public const string RELOADING_PRESETS = "reloading presets";
            public const string SELECTING_PRESET = "selecting preset";
            public const string SET_PRESETS_ITEMS = "set presets items";
        }

        /// <summary>
        /// Both values are compared with names defined elsewhere, so renaming that combo box or
        /// that resource set requires changing them here as well.
        /// </summary>
        public static class Common
        {
            /// <summary>The name of the plug-in's category combo box.</summary>
            public const string PNL_CATEGORY = "cmbCategory";
            /// <summary>The resource set with the preset categories' names.</summary>
            public const string RESOURCE_CATEGORIES_NAME = "AlnoZa.Resources.Categories";
        }
    }
}
