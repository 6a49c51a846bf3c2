// Stand-in for the web ad banner (AlnoZa.Controls.WebBanner, an embedded web browser showing ads): no browser engine or ads are available here, so the banner shows no page and stays hidden.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    public class WebBanner : UserControl
    {
        private readonly ILogWriter log;
        private readonly LinkLabel linkLabel = new LinkLabel();
        private readonly List<string> blackList = new List<string>();

        public event EventHandler<LinkLabelLinkClickedEventArgs> onLinkClicked;
        public event EventHandler<EventArgs> onCloseBanner;
        public event EventHandler<EventArgs> onBannerReady;
        public event VoidStringDelegate onPageLoaded;
        public event VoidDelegate onBlackLinkNavigation;

        public WebBanner(ILogWriter log)
        {
            this.log = log;
            Height = 90;
            linkLabel.Dock = DockStyle.Bottom;
            linkLabel.LinkClicked += delegate(object sender, LinkLabelLinkClickedEventArgs e)
            {
                if (onLinkClicked != null)
                {
                    onLinkClicked(this, e);
                }
            };
            Controls.Add(linkLabel);
        }

        /// <summary>The text of the link under the ad.</summary>
        public string LinkText
        {
            get { return linkLabel.Text; }
            set { linkLabel.Text = value; }
        }

        /// <summary>Patterns of addresses the banner must not show.</summary>
        public void AddRangeToBlackList(IEnumerable<string> patterns)
        {
            blackList.AddRange(patterns);
        }

        /// <summary>Shows the ad after the delay. No page can be shown here, so the banner hides again.</summary>
        public void showBanner(Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs, int nAttempt)
        {
            string error;
            UpdateBanner(lnk, out error, true);
            log.Debug("showBanner: " + error);
            Visible = false;
        }

        /// <summary>Loads the ad into the banner; 0 when shown, otherwise -1 with the reason in error.</summary>
        public int UpdateBanner(Utils.AdsHelper.CommonAdsUrl lnk, out string error, bool bCheckBlackList)
        {
            if (lnk == null || string.IsNullOrEmpty(lnk.Url))
            {
                error = "Ads url is empty";
                return -1;
            }
            if (bCheckBlackList && blackList.Exists(pattern => Regex.IsMatch(lnk.Url, pattern)))
            {
                error = "Ads url is black-listed: " + lnk.Url;
                return -1;
            }
            error = "No web browser to show " + lnk.Url;
            return -1;
        }

        public void CloseBanner()
        {
            if (!Visible)
            {
                return;
            }
            Visible = false;
            if (onCloseBanner != null)
            {
                onCloseBanner(this, EventArgs.Empty);
            }
        }
    }
}
