// Stand-in for the ads service client (AlnoZa.AdsHelper): no ads service is reachable here, so no ad parameters or links are ever received and getAdsParams reports that as its error.
using System;
using System.Collections.Generic;
using AlnoZa.AppFxApi;

namespace AlnoZa.AdsHelper
{
    /// <summary>The parameters the ads service sends: how long an ad stays, what the banner must not open, and the links to show.</summary>
    public class AdsParams
    {
        public int RotationPeriodInSec;
        public bool VpnOfferVisible;
        public List<string> BlackListPatterns = new List<string>();
        public List<string> WhiteListLinks = new List<string>();
        public List<string> BannerLinks = new List<string>();
        public List<string> DvsLinks = new List<string>();
    }
}

namespace AlnoZa.Utils
{
    public static class AdsHelper
    {
        /// <summary>An ad's address.</summary>
        public class CommonAdsUrl
        {
            public readonly string Url;

            public CommonAdsUrl(string url)
            {
                Url = url;
            }
        }

        /// <summary>Called when getAdsParams has finished, with LastError set when it failed.</summary>
        public static VoidDelegate AdsParamsRecieved;
        /// <summary>Where the banner's browser errors are reported.</summary>
        public static VoidStringDelegate SendWebBrowserErrorLog;

        public static Exception LastError;

        private static global::AlnoZa.AdsHelper.AdsParams received;
        private static ILogWriter log;
        private static readonly Random random = new Random();

        public static int rotationPeriodInSec
        {
            get { return received != null ? received.RotationPeriodInSec : 0; }
        }

        public static List<string> blackListPatterns
        {
            get { return received != null ? received.BlackListPatterns : new List<string>(); }
        }

        public static bool vpnOfferVisible
        {
            get { return received != null && received.VpnOfferVisible; }
        }

        public static void SetLogger(ILogWriter logger)
        {
            log = logger;
        }

        /// <summary>Asks the ads service for its parameters. There is no ads service, so none are received.</summary>
        public static void getAdsParams()
        {
            received = null;
            LastError = new InvalidOperationException("No ads service is available");
            if (log != null)
            {
                log.Debug("getAdsParams: " + LastError.Message);
            }
            if (AdsParamsRecieved != null)
            {
                AdsParamsRecieved();
            }
        }

        public static CommonAdsUrl getRandomLinkFromWhiteList()
        {
            return Pick(received != null ? received.WhiteListLinks : null);
        }

        public static CommonAdsUrl getRandomBannerLink()
        {
            return Pick(received != null ? received.BannerLinks : null);
        }

        public static CommonAdsUrl getRandomDvsLink()
        {
            return Pick(received != null ? received.DvsLinks : null);
        }

        /// <summary>One of the links at random; null when there are none.</summary>
        private static CommonAdsUrl Pick(List<string> links)
        {
            if (links == null || links.Count == 0)
            {
                return null;
            }
            lock (random)
            {
                return new CommonAdsUrl(links[random.Next(links.Count)]);
            }
        }
    }
}
