namespace AlnoZa.Utils
{
    /// <summary>
    /// The addresses of the maker's web pages and services. They all hang off one root that is read
    /// from the registry value ServiceRoot under Programs.DVS_REG_KEY and points at this machine when
    /// the value is not set, so no page or service of the program leads off this machine.
    /// Templates carry the language in {0}.
    /// </summary>
    public static class DvsUrls
    {
        public const string kHttpPrefix = "http://";

        private const string kServiceRootValue = "ServiceRoot";
        private const string kDefaultServiceRoot = kHttpPrefix + "127.0.0.1:8000/";

        private static readonly string Root = ReadRoot();

        public static readonly string CompanyRootUrl = Root;
        public static readonly string CompanyWwwRoot = Root;
        public static readonly string CompanyWwwRootUrlLangTemplate = Root + "{0}";
        public static readonly string StoreUrl = Root + "store/{0}";
        public static readonly string SupportUrl = Root + "support/";
        public static readonly string DonateUrl = Root + "donate/";
        public static readonly string DownloadUrlForApps = Root + "download/";
        public static readonly string UpdateDirectoryUrl = Root + "update/";
        public static readonly string AboutCuda = Root + "about/cuda/";
        public static readonly string AboutAti = Root + "about/ati/";
        public static readonly string TwitterRedirectUrlTemplate = Root + "redirect/twitter/{0}";
        public static readonly string FacebookRedirectUrlTemplate = Root + "redirect/facebook/{0}";
        public static readonly string GooglePlusRedirectUrlTemplate = Root + "redirect/googleplus/{0}";

        public const string GuidesUrlPart = "guides/";
        public const string ForumsUrlPart = "forums/";
        public const string FaqErrDldPart = "faq/download-errors/";
        public const string FromDvsAppPart = "&from=app";

        private static string ReadRoot()
        {
            string root = Regedit.ReadString(false, Programs.DVS_REG_KEY, kServiceRootValue, kDefaultServiceRoot);
            if (string.IsNullOrEmpty(root))
            {
                root = kDefaultServiceRoot;
            }
            return root.EndsWith("/") ? root : root + "/";
        }
    }
}
