/*
 * Event handlers for the options dialog, part of the OptionsForm class. Activation builds an
 * ActivationData from the trimmed text of customFolderTextBox and the system volume's disk serial,
 * then starts a worker thread. That thread calls the performRegistration delegate and passes the
 * result to AfterPerformRegistration, while registrationInProgress blocks a second attempt in the
 * meantime. Other handlers keep the hardware checkbox and its two sub-options in step, move
 * selected presets one place up or down before calling OnRefreshRequested, choose or reset the
 * output folder, and relabel the default-name option for the selected format.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using AlnoZa.Utils;
using AlnoZa.DialogForms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.VideoFileToIPOD_EXTERN;
using AlnoZa.dlhpr_extern;
using AlnoZa.Controls;
using TagAdapter;

namespace FreeAllDownload
{
	public partial class OptionsForm : OptionsFormBase
	{
		private void OnPlaceholderClick2(object e, EventArgs m)
		{
		}
		private void OnActivateClick(object e, EventArgs m)
		{
			string str = this.customFolderTextBox.Text.Trim();
			// If the text is blank, return before any control is disabled.
			if (string.IsNullOrEmpty(str))
			{
				return;
			}
			// The flag is set here and cleared only by the worker thread, so a click during a
			// running attempt does nothing.
			if (this.registrationInProgress)
			{
				return;
			}
			this.registrationInProgress = true;
			this.customFolderTextBox.Enabled = false;
			this.activateButton.Enabled = false;
			string str5 = "";
			string str3 = "YOUR_PRODUCT_ID";
			// The serial comes from the volume holding the system folder and is passed to
			// ActivationData as a decimal string.
			ulong num = AlnoZa.Utils.SysUtils.GetDiskSerialNumber(Environment.GetFolderPath(Environment.SpecialFolder.System));
			string str2 = num.ToString();
			ActivationData registrationData = new ActivationData(str, str2, "", str5, str3, "", "");
			/*
			 * Create thread to serve registration process
			 * */
			Thread thread = new Thread(new ParameterizedThreadStart(this.ThreadProcRegisterUser));
			// The thread is not joined, so the UI thread returns at once and the result arrives
			// through ThreadProcRegisterUser.
			thread.Start(registrationData);
		}
		private void ThreadProcRegisterUser(object e)
		{
			if (!(e is ActivationData))
			{
				return;
			}
			log.Debug("");
			ActivationData subData = e as ActivationData;
			// If performRegistration is null, this default result is the one delivered.
			ActivationResult result = new ActivationResult();
			try
			{
				if (this.performRegistration != null)
				{
					result = this.performRegistration(subData);
				}
			}
			catch (SubscriptionMgrException ex)
			{
				// Subscription failures pass their system and custom error codes into the result.
				result = new ActivationResult();
				result.ErrorCode = ex.SystemError;
				result.ExtendedErrorCode = ex.CustomError;
				log.Debug("Exception ThreadProcRegisterUser: SysError=" + ex.SystemError + " CustError=" + ex.CustomError + " Description=" + ex.ToString());
			}
			catch (Exception ex)
			{
				result = new ActivationResult();
				// Any other exception sets both codes to 100001.
				result.ErrorCode = 100001;
				result.ExtendedErrorCode = 100001;
				log.Debug("Exception ThreadProcRegisterUser: " + ex.ToString());
			}
			// The flag is cleared before the result is delivered, so a new attempt can begin even
			// if the form handle is gone.
			this.registrationInProgress = false;
			// The result is delivered only while the form has a window handle, and the call runs
			// on this worker thread.
			if (this.IsHandleCreated)
			{
				this.AfterPerformRegistration(result);
			}
			log.Debug("");
		}
		private void OnResetFolderClick(object e, EventArgs m)
		{
			// The parent is cast to Main to read its default folder, which replaces the current
			// text.
			this.outputFolderBox.Text = (this.parent as Main).GetDefaultOutputFolder();
		}
		private void OnDelayCheckChanged(object e, EventArgs m)
		{
			// The retry controls are enabled only while the delay option is checked.
			this.RetryCountUpDown.Enabled = this.delayCheck.Checked;
			this.RetryCountLabel.Enabled = this.delayCheck.Checked;
		}
		private void OnResetClick(object e, EventArgs m)
		{
			this.RefreshOptionCheckBoxes();
		}
		private void OnAboutGpuClick(object e, EventArgs m)
		{
			string aboutAta = AlnoZa.Utils.DvsUrls.AboutCuda;
			EGpuTranscoder active = (EGpuTranscoder)this.provider.get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0);
			if (active == EGpuTranscoder.kGpu_ATI)
			{
				aboutAta = AlnoZa.Utils.DvsUrls.AboutAti;
			}
			if (AlnoZa.Utils.NetUtils.OpenUrlInBrowser(aboutAta) != 0)
			{
				log.Error("Error: " + aboutAta + ": Cannot open URL");
			}
		}
		private void OnLinkClicked(object e, LinkLabelLinkClickedEventArgs m)
		{
			OptionsForm.LinkType linkType = (OptionsForm.LinkType)m.Link.LinkData;
			if (linkType == OptionsForm.LinkType.BuySubscription)
			{
				if (AlnoZa.Utils.NetUtils.OpenStoreUrl() != 0)
				{
					log.Error("Error: Cannot start browser");
				}
				return;
			}
			if (linkType != OptionsForm.LinkType.InstallToolbar)
			{
				return;
			}
			if (this.onCompleted != null)
			{
				this.onCompleted();
			}
		}
		private void OnHardwareCheckChanged(object e, EventArgs m)
		{
			// The master checkbox pushes its state to both sub-options.
			this.SecondOptionCheck.Checked = this.hardwareCheck.Checked;
			this.FirstOptionCheck.Checked = this.hardwareCheck.Checked;
		}
		private void OnSubOptionChanged(object e, EventArgs m)
		{
			// The master box is checked if either sub-option is checked. For example, First
			// checked and Second unchecked leaves it checked.
			this.hardwareCheck.Checked = this.SecondOptionCheck.Checked || this.FirstOptionCheck.Checked;
		}
		private void OnBrowseClick(object e, EventArgs m)
		{
			/*
			 * Show folder selection dialog
			 * */
			if (Directory.Exists(this.outputFolderBox.Text))
			{
				// The dialog opens at the current folder only if that folder exists.
				this.folderBrowserDialog.SelectedPath = this.outputFolderBox.Text;
			}
			if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				this.SetOutputFolderText(this.folderBrowserDialog.SelectedPath);
			}
		}
		private void OnMoveItemClick(object e, EventArgs m)
		{
			// If the first selected item is already at the top, no item moves. With nothing
			// selected, the loop is skipped but the refresh still runs.
			if (this.PresetListView.SelectedIndices.Count != 0 && this.PresetListView.SelectedIndices[0] < 1)
			{
				this.PresetListView.Focus();
				return;
			}
			this.PresetListView.BeginUpdate();
			foreach (int i in this.PresetListView.SelectedIndices)
			{
				// Items are swapped through clones. For example, a selected item at 3 trades
				// places with the one at 2, and the selection moves to 2.
				ListViewItem listViewItem = this.PresetListView.Items[i].Clone() as ListViewItem;
				this.PresetListView.Items[i] = this.PresetListView.Items[i - 1].Clone() as ListViewItem;
				this.PresetListView.Items[i - 1] = listViewItem;
				this.PresetListView.Focus();
				this.PresetListView.Items[i].Selected = false;
				this.PresetListView.Items[i - 1].Focused = true;
				this.PresetListView.Items[i - 1].Selected = true;
				this.PresetListView.Items[i - 1].EnsureVisible();
			}
			this.PresetListView.EndUpdate();
			this.OnRefreshRequested(e, m);
		}
		private void OnReorderItems(object e, EventArgs m)
		{
			/*
			 * Move selected items down
			 * */
			int x = this.PresetListView.SelectedIndices.Count;
			// If the last selected item is at the bottom, nothing moves. For example, with 5 items
			// and index 4 selected, 4 > 3 returns.
			if (x != 0 && this.PresetListView.SelectedIndices[x - 1] > this.PresetListView.Items.Count - 2)
			{
				this.PresetListView.Focus();
				return;
			}
			this.PresetListView.BeginUpdate();
			ListViewItem listViewItem;
			// Going from the last selected item upward lets a lower item move down before the one
			// above it takes its old place.
			for (int i = x - 1; i >= 0; i--)
			{
				int num = this.PresetListView.SelectedIndices[i];
				listViewItem = this.PresetListView.Items[num].Clone() as ListViewItem;
				this.PresetListView.Items[num] = this.PresetListView.Items[num + 1].Clone() as ListViewItem;
				this.PresetListView.Items[num + 1] = listViewItem;
				this.PresetListView.Focus();
				this.PresetListView.Items[num].Selected = false;
				this.PresetListView.Items[num + 1].Focused = true;
				this.PresetListView.Items[num + 1].Selected = true;
				this.PresetListView.Items[num + 1].EnsureVisible();
			}
			this.PresetListView.EndUpdate();
			this.OnRefreshRequested(e, m);
		}
		private void OnFormatChanged(object e, EventArgs m)
		{
			// The default-name option is enabled only when the combo index is above 0.
			this.useDefaultName.Enabled = this.QualityCombo.SelectedIndex > 0;
			string str;
			// The combo index also indexes AvailablePresets, and the preset's extension decides
			// the format.
			WebMediaFormatType selectedWebMediaFormatType = MediaFormatHelper.GetFormatByExt(this.AvailablePresets[this.QualityCombo.SelectedIndex].Extension);
			switch (selectedWebMediaFormatType)
			{
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4:
					str = "title.download_mp4_video";
					break;
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV:
					str = "title.download_flv_video";
					break;
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP:
					str = "title.download_3gp_video";
					break;
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM:
					str = "title.download_webm_video";
					break;
				default:
					// Any other format uses an empty key to look up the label.
					str = "";
					break;
			}
			this.useDefaultName.Text = LocalizedStrings[str];
		}
	}
}
