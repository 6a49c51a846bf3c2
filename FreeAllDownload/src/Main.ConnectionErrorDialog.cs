/*
 * Shows connection-error feedback from the main form in two ways. One is a compact error form
 * whose return code can send the user to proxy options or to a log report. The other is a dialog
 * the code builds by hand from stacked labels and links, sized to its widest measured line. Two
 * small helpers show fixed message boxes owned by this form, and one of them calls RemoveItems
 * first.
 */
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFx;


namespace FreeAllDownload {
	public partial class Main : DvsMain {
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	void ShowConnectionError(uint e, string m) {
		string text = GetErrorDescription(e);
		if (string.IsNullOrEmpty(text)) {
			text = e.ToString();
		}
		int result = AlnoZa.Utils.dlforms.showInfoErrorForm(AlnoZa.Utils.LocaleUtils.csharpLangToQtLang(locMgr.CurrentCulture), text, m);
		// A return of 13 opens the options form on the proxy tab with focus on the proxy fields
		// and then calls LoadSettings. A return of 8 runs the log report. Any other value does
		// nothing.
		if (result == 13) {
			GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Proxy);
			GetOptionsForm().SetFocusToProxyOptions();
			LoadSettings(this, null);
		}
		else if (result == 8) {
			AlnoZa.Utils.Functions.RunLogReport();
		}
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	void BuildLinkedMessageDialog(uint e, string m) {
		IList<Control> controls = new List<Control>();
		string hint = "";
		string description = GetErrorDescription(e);
		// Only the listed codes produce a hint, chosen by the code's group. Any other code leaves
		// the hint empty, so the top label is blank.
		switch (e) {
			case 12002:
			case 103007:
				hint = GetTimeoutHint() + StringTable.GetString(42842);
				break;
			case 12015:
			case 12030:
			case 103006:
				hint = GetConnectionHint() + StringTable.GetString(42848);
				break;
		}

		Label hintLabel = new Label();
		Label errorLabel = new Label();
		Label headerLabel = new Label();
		LinkLabel retryLink = new LinkLabel();
		LinkLabel siteLink = new LinkLabel();
		Label firewallLabel = new Label();
		LinkLabel proxyLink = new LinkLabel();
		Label footerLabel = new Label();
		LinkLabel supportLink = new LinkLabel();
		// Tracks the widest of the retry, site, firewall and proxy rows. The hint, error, header
		// and support rows are never measured, so longer text there does not widen the dialog.
		float width = 0f;
		float measured = 0f;

		hintLabel.AutoSize = true;
		hintLabel.Location = new System.Drawing.Point(12, 15);
		hintLabel.Name = StringTable.GetString(42854);
		hintLabel.Size = new System.Drawing.Size(126, 13);
		hintLabel.TabIndex = 0;
		hintLabel.Text = hint;
		controls.Add(hintLabel);

		errorLabel.AutoSize = true;
		errorLabel.Location = new System.Drawing.Point(12, 41);
		errorLabel.Name = StringTable.GetString(42874);
		errorLabel.Size = new System.Drawing.Size(278, 13);
		errorLabel.TabIndex = 1;
		errorLabel.Text = GetErrorCaption() + StringTable.GetString(42906) + description;
		controls.Add(errorLabel);

		headerLabel.AutoSize = true;
		headerLabel.Location = new System.Drawing.Point(12, 80);
		headerLabel.Name = StringTable.GetString(42912);
		headerLabel.Size = new System.Drawing.Size(60, 13);
		headerLabel.TabIndex = 2;
		headerLabel.Text = GetSuggestionsHeader();
		controls.Add(headerLabel);

		retryLink.AutoSize = true;
		// The link starts at offset 3 and spans the retry text, so it lines up only while the
		// prefix before that text stays 3 characters long.
		retryLink.LinkArea = new System.Windows.Forms.LinkArea(3, GetRetryLinkText().Length);
		retryLink.Location = new System.Drawing.Point(12, 96);
		retryLink.Name = StringTable.GetString(42942);
		retryLink.Size = new System.Drawing.Size(353, 17);
		retryLink.TabIndex = 3;
		retryLink.TabStop = true;
		retryLink.Text = StringTable.GetString(42998) + GetRetryLinkText() + StringTable.GetString(43008) + GetRetryDescription();
		retryLink.UseCompatibleTextRendering = true;
		retryLink.LinkClicked += OnUserActivityLinkClicked;
		controls.Add(retryLink);
		width = this.CreateGraphics().MeasureString(retryLink.Text, retryLink.Font).Width;

		siteLink.AutoSize = true;
		siteLink.Location = new System.Drawing.Point(12, 122);
		siteLink.Name = StringTable.GetString(43014);
		siteLink.Size = new System.Drawing.Size(389, 17);
		siteLink.TabIndex = 4;
		siteLink.TabStop = true;
		siteLink.Text = StringTable.GetString(43074) + GetSiteIntroText() + StringTable.GetString(43084) + GetSiteLinkText() + StringTable.GetString(43090);
		siteLink.UseCompatibleTextRendering = true;
		// Attaches m as the link data, so OnLinkDataClicked receives it. The offset of 4 plus the
		// intro length assumes the two fixed pieces before the link total 4 characters. For
		// example, a 10-character intro puts the link at 14.
		siteLink.Links.Add(4 + GetSiteIntroText().Length, GetSiteLinkText().Length, m);
		siteLink.LinkClicked += OnLinkDataClicked;
		measured = this.CreateGraphics().MeasureString(siteLink.Text, siteLink.Font).Width;
		if (measured > width) {
			width = measured;
		}
		controls.Add(siteLink);

		firewallLabel.AutoSize = true;
		firewallLabel.Location = new System.Drawing.Point(12, 148);
		firewallLabel.Name = StringTable.GetString(43100);
		firewallLabel.Size = new System.Drawing.Size(388, 13);
		firewallLabel.TabIndex = 5;
		firewallLabel.Text = StringTable.GetString(43140) + GetFirewallText();
		measured = this.CreateGraphics().MeasureString(firewallLabel.Text, firewallLabel.Font).Width;
		if (measured > width) {
			width = measured;
		}
		controls.Add(firewallLabel);

		proxyLink.AutoSize = true;
		// Same offset rule as the site link: 4 fixed characters plus the intro length, covering
		// only the proxy link text.
		proxyLink.LinkArea = new System.Windows.Forms.LinkArea(4 + GetProxyIntroText().Length, GetProxyLinkText().Length);
		proxyLink.Location = new System.Drawing.Point(12, 174);
		proxyLink.Name = StringTable.GetString(43150);
		proxyLink.Size = new System.Drawing.Size(420, 17);
		proxyLink.TabIndex = 6;
		proxyLink.TabStop = true;
		proxyLink.Text = StringTable.GetString(43202) + GetProxyIntroText() + StringTable.GetString(43212) + GetProxyLinkText() + StringTable.GetString(43218) + GetProxySuffixText();
		measured = this.CreateGraphics().MeasureString(proxyLink.Text, proxyLink.Font).Width;
		if (measured > width) {
			width = measured;
		}
		proxyLink.UseCompatibleTextRendering = true;
		proxyLink.LinkClicked += OnProxyLinkClicked;
		controls.Add(proxyLink);

		supportLink.AutoSize = true;
		// Only the leading support text is clickable. The suffix after it stays plain.
		supportLink.LinkArea = new System.Windows.Forms.LinkArea(0, GetSupportLinkText().Length);
		supportLink.Location = new System.Drawing.Point(12, 200);
		supportLink.Name = StringTable.GetString(43224);
		supportLink.Size = new System.Drawing.Size(265, 17);
		supportLink.TabIndex = 8;
		supportLink.TabStop = true;
		supportLink.Text = GetSupportLinkText() + StringTable.GetString(43270) + GetSupportSuffixText();
		supportLink.UseCompatibleTextRendering = true;
		supportLink.LinkClicked += OnSupportLinkClicked;
		controls.Add(supportLink);

		// The footer is not AutoSize: its width is the widest measured row, truncated to an int,
		// with a fixed height of 28, so longer text wraps inside it.
		footerLabel.Location = new System.Drawing.Point(12, 226);
		footerLabel.Name = StringTable.GetString(43276);
		footerLabel.Size = new System.Drawing.Size((int)width, 28);
		footerLabel.TabIndex = 7;
		footerLabel.Text = GetFooterText();
		controls.Add(footerLabel);

		AlnoZa.DialogForms.CommonLinkedMsgBox dialog = new AlnoZa.DialogForms.CommonLinkedMsgBox(this);
		// The dialog is 30 pixels wider than the widest row and has a fixed height of 347. For
		// example, a widest row of 400.7 gives a width of 430.
		dialog.Size = new System.Drawing.Size((int)width + 30, 347);
		dialog.Text = GetConnectionErrorText();
		dialog.Show(controls);
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	void ResetStartupTexts() {
		RemoveItems(null);
		ShowMessageBoxWithOwner(this, StringTable.GetString(43332), StringTable.GetString(43554));
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	void ResetMainTexts() {
		ShowMessageBoxWithOwner(this, StringTable.GetString(43588), StringTable.GetString(43826));
	}
	}
}
