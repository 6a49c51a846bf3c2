/*
 * Builds a delimited string from stored properties and runs the settings dialog. Before the modal
 * options form opens, it records several old values and normalizes slot and connection counts in
 * the shared property provider. After OK, it pushes the edited values to the download helper, the
 * UI, the browser context menus, the proxy, the converter and storage. Other handlers open
 * external pages or feed labels into the URL list loader. GetProvider() is the shared state every
 * method reads and writes.
 */
using System;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.VideoUtils;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Joins each storable key and its value with the name-value divider, ending every record
		/// with the record divider. For example, keys A and B with values 1 and 2 give A, divider,
		/// 1, record divider, B, divider, 2, record divider. An empty key list gives "".
		/// </summary>
		private string BuildPropsString(PropsProvider propsProvider)
		{
			string strPropsBuffer	=	"";
			
			System.Collections.Generic.IList<string> lstr = propsProvider.StorableKeys;

			for (int i=0; i<lstr.Count; i++)
			{
				var curStr	=	propsProvider.getAsString(lstr[i]);
				strPropsBuffer	+=	lstr[i] + PropsBuffer.s_strNameValueDivider + curStr + PropsBuffer.s_strRecordDivider;
			}

			return strPropsBuffer;
		}

		private void LoadSettings(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)    
				Log.Debug("tsmi_Settings_Click()");

			// These old values are captured before the dialog so that later steps act only on what
			// changed.
			bool autoPasteUrlOld		=	GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString());
			int desiredQualityOld		=	GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
			bool addToIECtxMenuOld		=	GetProvider().getBool(Main.PropertyNames.AddToIECtxMenu.ToString());
			bool addToFFCtxMenuOld		=	GetProvider().getBool(Main.PropertyNames.AddToFFCtxMenu.ToString());
			// Any registry value above 0 counts as enabled, and a missing value defaults to 1, so
			// cookies are on by default; the result is copied into the provider so the dialog
			// shows it.
			bool useCookiesOld			=	Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Programs.ID.FreeStudio.ToString(),
																   Defs.CommonPN.UseCookies.ToString(), 1)>0;
			GetProvider().set(Defs.CommonPN.UseCookies.ToString(),				useCookiesOld);

			// Without accelerated download only one content slot is allowed, even before the
			// dialog opens.
			if (!GetProvider().get<bool>(Main.PropertyNames.EnableAcceleratedDownload.ToString(), false))
			{
				GetProvider().set(Main.PropertyNames.SlotsForContentDownload.ToString(),			1);
			}

			{
				// The slot count is capped at connectionCount: a stored 8 with connectionCount 4
				// becomes 4, and a missing value starts from defaultSlotCount.
				int iSlotsForDownloadNew		= GetProvider().get<int>(Main.PropertyNames.SlotsForContentDownload.ToString(), defaultSlotCount);
				GetProvider().set(Main.PropertyNames.SlotsForContentDownload.ToString(),		Math.Min(iSlotsForDownloadNew, connectionCount));
			}

			{
				int NumberOfConnectionsNew		= GetProvider().getInt(Main.PropertyNames.NumberOfConnections.ToString());
				// The connection count is capped at the accelerated maximum before the dialog can
				// display it.
				GetProvider().set(Main.PropertyNames.NumberOfConnections.ToString(),				Math.Min(NumberOfConnectionsNew, MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION));
			}

			GetProvider().set(Defs.PN.CheckUpdateResult.ToString(),				updateChecker.Result);
			GetProvider().set(Defs.PN.LogLevel.ToString(),
								Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Defs.PN.Logger.ToString(), Defs.PN.LogLevel.ToString(), 5));
			GetProvider().set(Defs.PN.AppTitleWithVersion.ToString(),		getAppTitleWithVersion());
			
			// All later side effects run only on OK; on cancel, the normalized values set above
			// stay in the provider.
			DialogResult dr				=	GetOptionsForm().ShowModal(GetProvider());
			if (DialogResult.OK == dr)
			{
				// When AVG is detected and the limit option is on, the user's connection count is
				// replaced before it reaches the download helper.
				if (Functions.checkForAVG() && GetProvider().getBool(Main.PropertyNames.LimitDownloadTo3threads.ToString()))
				{
					GetProvider().set(Main.PropertyNames.NumberOfConnections.ToString(),			NR_OF_CONNECTIONS_IF_AVG_RUNNING);
				}

				int iSlotsForDownload		=	defaultSlotCount;

				{
					int NumberOfConnectionsNew		= GetProvider().get<int>(Main.PropertyNames.NumberOfConnections.ToString(), defaultConnections);
					// A zero or negative count is not sent, so the helper keeps its previous
					// thread count.
					if (NumberOfConnectionsNew > 0)
						dlhpr.setProperty(dlhpr.s_pszConfig_downloadThreadCount, NumberOfConnectionsNew.ToString());
				}

				{
					// A missing speed limit reads as 0 and is passed to the helper as a decimal
					// string.
					ulong curSpeedLimit										= (ulong)GetProvider().get<int>(Main.PropertyNames.DownloadMaxSpeed.ToString(), 0);
					dlhpr.setProperty(dlhpr.s_pszConfig_maxDownloadSpeed, curSpeedLimit.ToString());
				}

				if (!GetProvider().get<bool>(Main.PropertyNames.EnableAcceleratedDownload.ToString(), false))
				{
					iSlotsForDownload	=	1;
				}
				// This replaces the value clamped before the dialog: defaultSlotCount when
				// acceleration is on, otherwise 1.
				GetProvider().set(Main.PropertyNames.SlotsForContentDownload.ToString(),			iSlotsForDownload);

				// Runs only after the slot count is final, so the written values include it.
				WriteProviderValues();

				popularMenu.Visible		=	GetProvider().getBool(Main.PropertyNames.ShowPopularMenu.ToString());

				string outFolder		=	GetProvider().getString(Defs.PN.OutputFolder.ToString());
				SetOutputFolderForItems(null, outFolder);

				// Pastes only when auto-paste went from off to on and the clipboard holds text, so
				// an unchanged setting does not reload the clipboard.
				if (!autoPasteUrlOld && GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString()) && Clipboard.ContainsText())
				{
					LoadUrlList(Clipboard.GetText(), true, false, true, false, false);
				}

				// A changed quality setting reapplies the preset and requeues items so that
				// pending downloads use it.
				if (desiredQualityOld != GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString()))
				{
					ApplyQualityPreset();
					QueueItemsForDownload();
				}

				{
					bool addToIECtxMenu			=	GetProvider().getBool(Main.PropertyNames.AddToIECtxMenu.ToString());
					if (addToIECtxMenuOld != addToIECtxMenu)
						BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.IEBrowser,
															  appAsmName, addToIECtxMenu);
				}

				{
					bool addToFFCtxMenu = GetProvider().getBool(Main.PropertyNames.AddToFFCtxMenu.ToString());
					if (addToFFCtxMenuOld != addToFFCtxMenu)
						BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.Firefox,
															  appAsmName, addToFFCtxMenu);
				}

				// Set on every OK, whether or not the cookie option changed.
				cookiesChanged			=	true;
				MinimizeToTray			=	GetProvider().getBool(Main.PropertyNames.MinimizeToSystemTray.ToString());

				CheckProxy(true);
				// WaitOne(0) polls without blocking. If exit was requested during the proxy check,
				// every later step, including the tray and converter settings, is skipped.
				if (appExitRequestedEvent.WaitOne(0))
					return;

				UpdateProxySettings();
				ApplyNicoVideoCredentials();
				ApplyTagsToItems();
				ApplyHistoryInterval();

				trayIcon.Visible		=	GetProvider().getBool(Main.PropertyNames.MinimizeToSystemTray.ToString());
				SetPresetComboEnabled(true);

				CreateConverter().overrideExistingFiles = GetProvider().getBool(Main.PropertyNames.OverrideExistingFiles.ToString());
				MediaConverter.convPriority				= GetProvider().getInt(Main.PropertyNames.ConversionPriority.ToString());
				// The boolean setting is stored as 1 or 0 in the static converter field.
				MediaConverter.acceleratorActivated		= GetProvider().getBool(Defs.PN.AccelerateEncoding.ToString()) ? 1 : 0;
			}

			if (Log.IsDebugEnabled)    
				Log.Debug("tsmi_Settings_Click() finished");
		}

		private void SetPresetComboEnabled(bool enabled = true)
		{
			presetComboBox.Enabled	=	enabled;
		}

		private void OpenTwitterPage(object sender, EventArgs e)
		{
			string url	=	LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.TwitterRedirectUrlTemplate, true, 0);
			if (NetUtils.OpenUrlInBrowser(url) != 0)
				Log.Error("Failed to open url '" + url + "'.");
		}

		private void OpenFacebookPage(object sender, EventArgs e)
		{
			string url	=	LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.FacebookRedirectUrlTemplate, true, 0);
			if (NetUtils.OpenUrlInBrowser(url) != 0)
				Log.Error("Failed to open url '" + url + "'.");
		}

		private void OpenGooglePlusPage(object sender, EventArgs e)
		{
			string url	=	LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.GooglePlusRedirectUrlTemplate, true, 0);
			if (NetUtils.OpenUrlInBrowser(url) != 0)
				Log.Error("Failed to open url '" + url + "'.");
		}

		private void OpenDonatePage(object sender, EventArgs e)
		{
			string url	=	DvsUrls.DonateUrl;
			if (NetUtils.OpenUrlInBrowser(url) != 0)
				Log.Error("Failed to open url '" + url + "'.");
		}

		private void OpenSupportPage(object sender, EventArgs e)
		{
			LoadUrlList((string)DownloadUtilities.DefaultLabel, false, false, true, false, false);
		}

		private void OpenHomePage2(object sender, EventArgs e)
		{
			LoadUrlList((string)DownloadUtilities.SecondaryLabel, false, false, true, false, false);
		}

		private void OpenForumPage(object sender, EventArgs e)
		{
			string url	=	(string)DownloadUtilities.DefaultLabel;
			if (NetUtils.OpenUrlInBrowser(url) != 0)
				Log.Error("Failed to open url '" + url + "'.");
		}

		private void OpenProjectSite(object sender, EventArgs e)
		{
			string url	=	(string)DownloadUtilities.SecondaryLabel;
			if (NetUtils.OpenUrlInBrowser(url) != 0)
				Log.Error("Failed to open url '" + url + "'.");
		}

		private void SavePresetSettings(object sender, EventArgs e)
		{
			// Returns early while isCultureSet is true, so selection changes in that state are not
			// saved.
			if (isCultureSet)
				return;

			if (Log.IsDebugEnabled)    
				Log.Debug("cbQuality_SelectedIndexChanged_DropDownClosed()");

			// No selection (-1) is treated as index 0.
			int iCurSelectedItem	=	presetComboBox.SelectedIndex > -1 ? presetComboBox.SelectedIndex : 0;

			// For the classic program ID, picking any preset after the first while quality sits at
			// the last preset index resets quality to the collection default and requeues items.
			if (Programs.GetProgramID(Id) == Programs.ID.FreeYTVDownloaderClassic && iCurSelectedItem > 0
				&& GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString()) == presetCollection2.Presets.Count - 1)
			{
				GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(),		presetCollection2.DefaultPreset);
				QueueItemsForDownload();
			}

			ApplyVideoPresetInformation();
			GetProvider().set(Defs.PN.LastPresetIndex.ToString(),			iCurSelectedItem);
			GetProvider().set(Main.PropertyNames.ConversionNeeded.ToString(),	IsProgramSupported());

			// The size estimate runs after the preset information is applied, so it reflects the
			// new preset.
			appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateTotalSizeMb(), null, null);
		}

		/// <summary>
		/// Empty handler; events wired to it have no effect.
		/// </summary>
		private void OnIgnoredEvent(object sender, EventArgs e)
		{
		}
	}
}
