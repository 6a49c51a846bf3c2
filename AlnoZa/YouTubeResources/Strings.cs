/*
 * Gives the program's message texts as read-only properties, each returning a fixed English
 * literal with no resource lookup and no dependence on the current culture. Most texts are the
 * property name split into words: a space goes before each inner capital, later words are
 * lower-cased, and runs of capitals stay together, so URLNotSupported gives "URL not supported".
 * LatestFrom and LatestFunnyFrom differ: they carry a {0} slot and must be formatted with one
 * argument.
 */
namespace AlnoZa.YouTubeResources
{
    /// <summary>The program's texts that its code names (English).</summary>
    public static partial class Strings
    {
        /// <summary>
        /// Every getter returns the same string on each call, so changing a text means changing its
        /// literal here.
        /// </summary>
        public static string AccessVideoWithBrowser { get { return "Access video with browser"; } }
        public static string ChooseSpecificVideosPlaylistsToDownload { get { return "Choose specific videos playlists to download"; } }
        public static string CloseBrowserQuestion { get { return "Close browser question"; } }
        public static string ConfigureOurSoftware { get { return "Configure our software"; } }
        public static string ConfigureProxyServer { get { return "Configure proxy server"; } }
        public static string ContactInternetProvider { get { return "Contact internet provider"; } }
        public static string ContactSupportTeam { get { return "Contact support team"; } }
        public static string ContactToSupport { get { return "Contact to support"; } }
        public static string ConversionError { get { return "Conversion error"; } }
        public static string DescribeProblem { get { return "Describe problem"; } }
        /// <summary>
        /// Single-word names give a single capitalised word.
        /// </summary>
        public static string Description { get { return "Description"; } }
        public static string DetectAll { get { return "Detect all"; } }
        public static string DetectOnlyPictures { get { return "Detect only pictures"; } }
        public static string DetectOnlyVideos { get { return "Detect only videos"; } }
        public static string DiscSpace { get { return "Disc space"; } }
        public static string DownloadInProgress { get { return "Download in progress"; } }
        public static string DownloadOnly { get { return "Download only"; } }
        public static string DownloadingError { get { return "Downloading error"; } }
        public static string DynUpdateApplied { get { return "Dyn update applied"; } }
        public static string IfNetworkBehindProxy { get { return "If network behind proxy"; } }
        public static string InstallFlashPlayer { get { return "Install flash player"; } }
        public static string InternetConnectionError { get { return "Internet connection error"; } }
        /// <summary>
        /// The {0} slot takes one argument, so string.Format(Strings.LatestFrom, "YouTube") gives
        /// "Latest from YouTube"; string.Format with no argument throws FormatException.
        /// </summary>
        public static string LatestFrom { get { return "Latest from {0}"; } }
        /// <summary>
        /// Unlike the other names, the text adds the word "videos", which the property name does
        /// not contain.
        /// </summary>
        public static string LatestFunnyFrom { get { return "Latest funny videos from {0}"; } }
        public static string LoginNicoVideoAccount { get { return "Login nico video account"; } }
        public static string MakeSureYouCanSuccessfully { get { return "Make sure you can successfully"; } }
        public static string NetworkConnectionRefused { get { return "Network connection refused"; } }
        public static string NoValidUrlsInClipboard { get { return "No valid urls in clipboard"; } }
        public static string NoVideoSelected { get { return "No video selected"; } }
        public static string NoVideoToDownload { get { return "No video to download"; } }
        public static string NotEnoughSpaceForUrls { get { return "Not enough space for urls"; } }
        /// <summary>
        /// Digits do not start a word, so no space goes before 3: NoteSome3rdPartyAcc gives "Note
        /// some3rd party acc".
        /// </summary>
        public static string NoteSome3rdPartyAcc { get { return "Note some3rd party acc"; } }
        /// <summary>
        /// Runs of capitals such as RTMP, YT and URL keep their case in the text.
        /// </summary>
        public static string RTMPSupportedInPremium { get { return "RTMP supported in premium"; } }
        public static string ReDownloadUrl { get { return "Re download url"; } }
        public static string RePasteLink { get { return "Re paste link"; } }
        public static string RequesetedVideoNotAvailable { get { return "Requeseted video not available"; } }
        public static string Resolution { get { return "Resolution"; } }
        public static string RestartBrowser { get { return "Restart browser"; } }
        public static string RestartProgram { get { return "Restart program"; } }
        public static string SelectVideosToDownload { get { return "Select videos to download"; } }
        public static string SetDefaultFormat { get { return "Set default format"; } }
        /// <summary>
        /// Each capital in the name starts a new lower-case word, so SignInTouTubeAndPasteLinkAgain
        /// gives "Sign in tou tube and paste link again".
        /// </summary>
        public static string SignInTouTubeAndPasteLinkAgain { get { return "Sign in tou tube and paste link again"; } }
        public static string SignInYouTube { get { return "Sign in you tube"; } }
        public static string StopDownloadQuestion { get { return "Stop download question"; } }
        public static string StopProcessQuestion { get { return "Stop process question"; } }
        public static string TemporarilyDisableSoftware { get { return "Temporarily disable software"; } }
        public static string ThisVideoHasNoVideoStream { get { return "This video has no video stream"; } }
        public static string ThisVideoIsNoLongerAvailable { get { return "This video is no longer available"; } }
        /// <summary>
        /// GeneralRetCode.ToUserFriendlyErrorMessage has its own wording for a similar case: code
        /// 1008 gives "The video is private.", while this gives "This video is private". The two
        /// are separate texts.
        /// </summary>
        public static string ThisVideoIsPrivate { get { return "This video is private"; } }
        public static string ThisVideoRequiresAgeVerificationDoItNow { get { return "This video requires age verification do it now"; } }
        public static string ToDownloadSingleLink { get { return "To download single link"; } }
        public static string ToUseProxy { get { return "To use proxy"; } }
        public static string TooManyVideos { get { return "Too many videos"; } }
        public static string TryProxyFromOtherCountries { get { return "Try proxy from other countries"; } }
        public static string TryYTDownloaderLite { get { return "Try YT downloader lite"; } }
        public static string URLNotSupported { get { return "URL not supported"; } }
        /// <summary>
        /// A lower-case letter before a capital joins the word before it, so
        /// UnsupportedFilesByiTunesExist gives "Unsupported files byi tunes exist".
        /// </summary>
        public static string UnsupportedFilesByiTunesExist { get { return "Unsupported files byi tunes exist"; } }
        public static string UrlIsProcessing { get { return "Url is processing"; } }
        public static string UseCookiesWillBeEnabled { get { return "Use cookies will be enabled"; } }
        public static string VerificationCodeShallBeEnteredInTheBrowser { get { return "Verification code shall be entered in the browser"; } }
        public static string VerifyAgeAndRedownloadLink { get { return "Verify age and redownload link"; } }
        public static string VideoHasAgeRestrictions { get { return "Video has age restrictions"; } }
        public static string VideoHasBeenRemovedByUser { get { return "Video has been removed by user"; } }
        public static string VideoMaybePartOfPlaylist { get { return "Video maybe part of playlist"; } }
        public static string VideoNotAvailableInCountry { get { return "Video not available in country"; } }
        public static string VideoRequiresVerification { get { return "Video requires verification"; } }
        public static string YouTubeLoginIsRequired { get { return "You tube login is required"; } }
    }
}
