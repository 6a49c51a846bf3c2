/*
 * Lays out the options form's tabs and the premium area, builds the link targets of the form's
 * link labels, and maps a requested tab type to a tab page. Activation state, expiry date, app
 * title and the M3U option are read from `provider` and decide which premium controls are shown
 * and where `bottomControl` sits. `SetNecessaryTab` only stores `m_CurrentTabType`, which
 * `GetNecessaryTabPage` reads later. `ApplyActivationLayout` keeps the link label's first top in
 * `buySubscriptionLinkTop`, so each later call offsets from that same base.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using static AlnoZa.AppFxApi.Defs;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.Controls;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetNecessaryTab(TabType tab)
		{
			m_CurrentTabType = tab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFocusToProxyOptions()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LayoutM3uControls(bool adjustRetryCount = false)
		{
			UpdateGpuStatus();
			InitializeTitleLabel();
			// Right-aligns the icon button with the tab control's right edge.
			PrimaryIconButton.Left = optionsTabControl.Right - PrimaryIconButton.Width;
			// The retry box takes the larger of two lefts, so it never overlaps its label. With
			// label right 100 and icon left 300, width 60, the lefts are 116 and 222, so 222 is
			// used; with icon left 150 they are 116 and 72, so 116 is used.
			if (adjustRetryCount)
			{
				int minLeft = RetryCountLabel.Right + 16;
				int alignedLeft = gpuIconPictureBox.Left - RetryCountUpDown.Width - 18;
				RetryCountUpDown.Location = new Point(Math.Max(minLeft, alignedLeft), RetryCountUpDown.Top);
			}

			LayoutControls();
			OnFormatChanged(QualityCombo, null);
			// With the M3U option off, the buffer controls move up to the anchor label, the
			// up-down box sitting 3 pixels higher than the check box.
			if (!provider.get<bool>(PN.EnableM3UOption.ToString()))
			{
				BufferEnabledCheck.Top = bufferAnchorLabel.Top;
				BufferSizeUpDown.Top = bufferAnchorLabel.Top - 3;
			}

			bool bActivated = provider.getBool(PN.IsActivated.ToString());
			if (bActivated)
			{
				Graphics g = premiumTab.CreateGraphics();
				// The label height becomes the measured text height plus 2 pixels, and
				// `bottomControl` is placed from it below.
				buySubscriptionLinkLabel.Height = (int)g.MeasureString(buySubscriptionLinkLabel.Text, buySubscriptionLinkLabel.Font).Height + 2;
			}

			// `bottomControl` goes under the lowest shown control: the link label with a 10 pixel
			// gap when activated, otherwise the folder text box with 14.
			bottomControl.Top = bActivated
				? buySubscriptionLinkLabel.Top + buySubscriptionLinkLabel.Height + 10
				: customFolderTextBox.Top + customFolderTextBox.Height + 14;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetDaysUntilExpiry()
		{
			int nResult = 0;
			DateTime expiry_date;
			// With no stored date the default `DateTime` is used, so the result is a large
			// negative number.
			expiry_date = provider.get<DateTime>(PN.ExpiryDate.ToString(), default(DateTime));
			TimeSpan time = expiry_date - DateTime.Now;
			// `TimeSpan.Days` drops the fraction, so 1.9 days left gives 1 and 0.5 days gives 0.
			nResult = time.Days;
			return nResult;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyActivationLayout()
		{
			// The first top is kept once, so repeated calls set the top from it instead of moving
			// the label further each time.
			if (buySubscriptionLinkTop == 0)
			{
				buySubscriptionLinkTop = buySubscriptionLinkLabel.Top;
			}

			bool bActivated = provider.getBool(PN.IsActivated.ToString());
			var members_days_left = GetDaysUntilExpiry();
			if (bActivated)
			{
				// Zero or fewer whole days counts as expired, including a last partial day.
				if (members_days_left > 0)
				{
					expiryLabel.Text = String.Format(StringResources.DaysLeft, members_days_left);
				}
				else
				{
					expiryLabel.Text = StringResources.SubscriptionExpired;
				}
			}

			int x = 3;
			if (dpiX > 96f)
			{
				buySubscriptionLinkLabel.Font = RetryCountLabel.Font;
			}

			if (!bActivated)
			{
				// Unactivated, the label moves up 3 pixels, or 9 once its text reaches 137
				// characters; activated, it moves down 3.
				x = buySubscriptionLinkLabel.Text.Length >= 137 ? -9 : -3;
			}

			buySubscriptionLinkLabel.Top = buySubscriptionLinkTop + x;
			expiryLabel.Visible = bActivated;
			buySubscriptionLinkLabel.Visible = !bActivated;
			activateButton.Visible = !bActivated;
			customFolderTextBox.Visible = !bActivated;
			customFolderLabel.Visible = !bActivated;

			if (bActivated)
			{
				Graphics g = premiumTab.CreateGraphics();
				buySubscriptionLinkLabel.Height = (int)g.MeasureString(buySubscriptionLinkLabel.Text, buySubscriptionLinkLabel.Font).Height + 2;
			}

			bottomControl.Top = bActivated
				? buySubscriptionLinkLabel.Top + buySubscriptionLinkLabel.Height + 10
				: customFolderTextBox.Top + customFolderTextBox.Height + 14;
			if (bActivated)
			{
				// Only the activated state raises the retry maximum.
				RetryCountUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetupLinkLabels()
		{
			// Each label's links are cleared first so repeated calls don't add duplicate links.
			guidesLinkLabel.Links.Clear();
			string url = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.CompanyWwwRootUrlLangTemplate, false, 0);
			if (url[url.Length - 1] != '/')
			{
				url = url + StringTable.Get(50270);
			}

			string guidesUrl = String.Concat(url, DvsUrls.GuidesUrlPart, StringTable.Get(50276));
			// The link spans from 0 for the URL's length and carries the URL as its link data.
			guidesLinkLabel.Links.Add(0, guidesUrl.Length, guidesUrl);

			helpLinkLabel.Links.Clear();
			string helpUrl = LocaleUtils.FormatDvsStringWithCultureID(DvsUrls.CompanyWwwRootUrlLangTemplate,
				Thread.CurrentThread.CurrentUICulture.Name, false, 0, false);
			if (!helpUrl.EndsWith(StringTable.Get(50398)))
			{
				helpUrl = helpUrl + StringTable.Get(50404);
			}

			helpUrl = String.Concat(helpUrl, DvsUrls.GuidesUrlPart,
				provider.getString(PN.AppTitle.ToString()).Replace(StringTable.Get(50410), StringTable.Get(50416)),
				StringTable.Get(50422));
			helpLinkLabel.Links.Add(0, helpUrl.Length, helpUrl);

			gpuHintLinkLabel.Links.Clear();
			// The GPU hint label opens the same URL as the help label.
			gpuHintLinkLabel.Links.Add(0, helpUrl.Length, helpUrl);

			buySubscriptionLinkLabel.Links.Clear();
			string linkText = StringTable.Get(50434);
			string buyText = String.Format(StringResources.BuySubscriptionText, Main.SUBSCRIPTION_PRICE)
				.Replace(StringTable.Get(50440), StringTable.Get(50448));
			// The '|' marks where the link text goes; without it the label keeps its old text and
			// has no links.
			int nLinkStart = buyText.IndexOf('|');
			if (nLinkStart == -1)
			{
				return;
			}

			// An empty array makes `TrimEnd` remove trailing white space.
			string prefix = buyText.Substring(0, nLinkStart).TrimEnd(new char[0]);
			string suffix = buyText.Substring(nLinkStart + 1);
			buySubscriptionLinkLabel.Text = String.Concat(prefix, linkText, suffix);
			// The link starts after the prefix and link text and covers the suffix: a 4-character
			// prefix, 5-character link text and 10-character suffix give start 9, length 10. Its
			// data is `LinkType.BuySubscription`.
			buySubscriptionLinkLabel.Links.Add(prefix.Length + linkText.Length, suffix.Length, LinkType.BuySubscription);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshOptionCheckBoxes()
		{
			// Index 0 turns off all proxy fields, any higher index turns on host and port, and
			// only index 2 also turns on user name and password.
			bool bUseProxy = proxyTypeCombo.SelectedIndex > 0;
			bool bUseCredentials = proxyTypeCombo.SelectedIndex == 2;
			proxyUserLabel.Enabled = bUseCredentials;
			proxyUserNameTextBox.Enabled = bUseCredentials;
			proxyPasswordLabel.Enabled = bUseCredentials;
			proxyPasswordTextBox.Enabled = bUseCredentials;
			proxyHostLabel.Enabled = bUseProxy;
			proxyHostTextBox.Enabled = bUseProxy;
			proxyPortLabel.Enabled = bUseProxy;
			proxyPortTextBox.Enabled = bUseProxy;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeTitleLabel()
		{
			string originalName = AlnoZa.DialogForms.StringResources.OriginalName;
			// The name is shortened before it is put into the format string, so only the name is
			// measured.
			string title = FitTextToWidth(MakeName(originalName, true));
			titleLabel.Text = String.Format(StringTable.Get(50454), title);
			InitializeSelectedIndex();
			ToolTipHelper.SetToolTip(titleLabel, titleLabel.Text.Replace(StringTable.Get(50468), StringTable.Get(50476)));
		}

		/// <summary>
		/// Cuts one more character from the end each pass, adds the suffix string and measures
		/// again, until the text fits the label width less 40 or is used up. A 20-character text
		/// tries 19 characters plus the suffix, then 18, down to the suffix alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FitTextToWidth(string text)
		{
			string result = text;
			Size labelSize = titleLabel.Size;
			int maxWidth = labelSize.Width - 40;
			int trimmed = 0;
			int width = (int)GetGraphics().MeasureString(result, titleLabel.Font).Width;
			while (width > maxWidth && trimmed < text.Length)
			{
				result = text.Substring(0, text.Length - trimmed++ - 1);
				result = result + StringTable.Get(50482);
				width = (int)GetGraphics().MeasureString(result, titleLabel.Font).Width;
			}

			return result;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        TabPage GetNecessaryTabPage()
        {
            TabPage retVal;
            switch (m_CurrentTabType)
            {
                case TabType.General:
                    retVal = defaultTab;
                    break;
                case TabType.Output:
                    retVal = outputTab;
                    break;
                case TabType.Tags:
                    // The tags tab is kept only if it is already selected; otherwise the default
                    // tab is used.
                    retVal = optionsTabControl.SelectedTab == tagsTab ? tagsTab : defaultTab;
                    break;
                case TabType.Premium:
                    retVal = premiumTab;
                    break;
                case TabType.Filename:
                    retVal = filenameTab;
                    break;
                // The proxy type opens `generalTab`, Accounts opens `advancedTab`, and any
                // unlisted value falls back to `defaultTab`.
                case TabType.Proxy:
                    retVal = generalTab;
                    break;
                case TabType.Advanced:
                    retVal = advancedOptionsTab;
                    break;
                case TabType.Accounts:
                    retVal = advancedTab;
                    break;
                default:
                    retVal = defaultTab;
                    break;
            }

            return retVal;
        }
    }
}
