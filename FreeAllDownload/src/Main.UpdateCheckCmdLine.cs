/*
 * Checks for updates on a worker thread, selects presets and applies startup command-line options.
 * CheckForUpdate splits fetched text into versions and an optional message after '#'. It shows a
 * changed message once, compares the installed app and component versions, and signals
 * resumeEvent. When the component is older, it downloads and copies a replacement, then prompts
 * for exit on a nonzero copy result. SelectPreset turns a global preset index into a category
 * index and an in-category index and stores both through the provider. ApplyCommandLineOptions
 * hides the buttons while it loads state, reads arguments and queues URLs, then shows cancel
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// e must be a boxed bool, because any other value throws on the cast. Every return before
		/// the resumeEvent.Set call leaves that event unsignaled.
		/// </summary>
		private void CheckForUpdate(object e)
		{
			UpdateContext context = new UpdateContext();
			context.mainWindow = this;
			if (DvsMain.Log != null)
				DvsMain.Log.Debug(StringTable.StringTable.GetHiddenString(18012));
			context.silent = (bool)e;

			string updateInfo = this.FetchUpdateInfo();
			if (string.IsNullOrEmpty(updateInfo))
				return;

			string versions = updateInfo;
			// Splits at the first '#'. For example, "V#hello" gives versions "V" and message
			// "hello". Without a '#', the whole text is treated as versions.
			int n = updateInfo.IndexOf('#');
			if (n != -1)
			{
				versions = updateInfo.Substring(0, n);

				string storedMessage = null;
				try
				{
					storedMessage = Regedit.ReadString(false, StringTable.StringTable.GetHiddenString(18048), StringTable.StringTable.GetHiddenString(18110), (string)null);
				}
				catch { }

				string message = updateInfo.Substring(n + 1);
				// The message is stored and shown only when it differs from the stored one, so
				// each distinct text appears once. Invoke blocks this worker until
				// ShowUpdateMessage returns on the UI thread.
				if (message != storedMessage)
				{
					lock (this.syncLock2)
					{
						Regedit.WriteValue(false, StringTable.StringTable.GetHiddenString(18128), StringTable.StringTable.GetHiddenString(18190), message);
						this.Invoke(new MethodInvoker(context.ShowUpdateMessage));
					}
				}
			}

			// With the separator at index 5, the first 5 characters are the app version and the
			// text after the one-character separator is the component version. Without a
			// separator, the app text stays null and the component text becomes the whole string.
			n = versions.IndexOf(StringTable.StringTable.GetHiddenString(18208));
			string appVersionText = null;
			string componentVersionText = null;
			if (n != -1)
				appVersionText = versions.Substring(0, n);
			if (n < versions.Length)
				componentVersionText = versions.Substring(n + 1);

			string installedVersionText = Regedit.ReadString(true, Programs.DVS_REG_ROOT, Programs.RVN.Version.ToString(), "");
			Version currentVersion = this.ParseVersion(installedVersionText);
			// A parse failure on either side ends the check here, before any notice and before
			// resumeEvent is set.
			if (currentVersion == null)
				return;
			Version newVersion = this.ParseVersion(appVersionText);
			if (newVersion == null)
				return;
			// Below zero means the installed version is older than the offered one.
			bool appOutdated = currentVersion.CompareTo(newVersion) < 0;

			if (DvsMain.Log != null)
			{
				DvsMain.Log.Debug(StringTable.StringTable.GetHiddenString(18214) + installedVersionText);
				DvsMain.Log.Debug(StringTable.StringTable.GetHiddenString(18256) + appVersionText);
			}

			string sharedDir = Regedit.ReadString(true, Programs.DVS_REG_ROOT, Programs.RVN.SharedDir.ToString(), "");
			string componentPath = sharedDir + StringTable.StringTable.GetHiddenString(18286);
			string componentFileVersion = null;
			// A failure reading the file version is logged and leaves componentFileVersion null,
			// which then ends the check at the parse below.
			try
			{
				FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(componentPath);
				componentFileVersion = fvi.FileVersion;
			}
			catch (Exception exc)
			{
				DvsMain.Log.Error(StringTable.StringTable.GetHiddenString(18316) + exc.ToString());
			}

			currentVersion = this.ParseVersion(componentFileVersion);
			if (currentVersion == null)
				return;
			newVersion = this.ParseVersion(componentVersionText);
			if (newVersion == null)
				return;
			bool componentOutdated = currentVersion.CompareTo(newVersion) < 0;

			if (DvsMain.Log != null)
			{
				DvsMain.Log.Debug(StringTable.StringTable.GetHiddenString(18386) + componentFileVersion);
				DvsMain.Log.Debug(StringTable.StringTable.GetHiddenString(18434) + componentVersionText);
			}

			// The app notice runs only after all four versions have parsed, whatever the component
			// result turns out to be.
			if (appOutdated)
				this.Invoke(new MethodInvoker(this.ShowUpdateAvailableNotice));

			// Reached only when every version parsed. Any earlier return skips this signal.
			this.resumeEvent.Set();

			if (string.IsNullOrEmpty(componentVersionText))
				return;
			if (!componentOutdated)
				return;

			ExitPrompt prompt = new ExitPrompt();
			prompt.notifier = context;

			// The download target is the pendingUrl name inside the app-data folder.
			string downloadPath = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData), this.pendingUrl);
			try
			{
				using (WebClient wc = new WebClient())
				{
					// Uses the configured proxy when there is one, and the WebClient default
					// otherwise.
					WebProxy webProxy = GetWebProxy();
					if (webProxy != null)
					{
						wc.Proxy = webProxy;
					}

					wc.DownloadFile(DvsUrls.UpdateDirectoryUrl + StringTable.StringTable.GetHiddenString(18466), downloadPath);
				}
			}
			catch (Exception exc)
			{
				// A failed download is logged and nothing is copied.
				DvsMain.Log.Error(StringTable.StringTable.GetHiddenString(18488) + exc.ToString());
				return;
			}

			// A return of 0 ends quietly. Any other value is kept in prompt.retCode, and
			// PromptAndExit then runs on the UI thread with context as its notifier.
			prompt.retCode = this.CopyFileWithElevation(downloadPath, componentPath, true);
			if (prompt.retCode == 0)
				return;

			this.Invoke(new MethodInvoker(prompt.PromptAndExit));
		}

		/// <summary>
		/// e is a zero-based index into presetCollection.Presets. With DummyExtender, the combo
		/// takes e+1 when that item exists and 0 otherwise: with 4 items, e=2 selects 3 and e=3
		/// selects 0.
		/// </summary>
		private void SelectPreset(int e)
		{
			Preset preset = this.presetCollection.Presets[e];

			if (this.appExtender is DummyExtender)
			{
				this.presetComboBox.SelectedIndex = this.presetComboBox.Items.Count > e + 1 ? e + 1 : 0;
				return;
			}

			int cat = this.presetCollection.Categories.IndexOf(preset.Category);
			if (cat >= 0)
			{
				GetProvider().set(Defs.PN.LastCategoryIndex.ToString(), (object)cat);
			}

			// For example, with presets A(X), B(Y), C(X) and e=2, the category index is that of X,
			// the list is [A, C] and num is 1. If the category is missing, neither index is
			// stored, but the extender is still notified.
			int num = cat >= 0 ? this.GetPresetsInCategory(cat).IndexOf(preset) : -1;
			if (num >= 0)
			{
				GetProvider().set(Defs.PN.LastPresetIndex.ToString(), (object)num);
			}

			this.appExtender.DoAction(Defs.ACT.OnPresetChanged, this, (object)this.presetCollection, (object)null, (object)null);
		}

		/// <summary>
		/// Keeps the order of Presets and matches categories with ==. e must be a valid index into
		/// Categories.
		/// </summary>
		private IList<Preset> GetPresetsInCategory(int e)
		{
			if (DvsMain.Log.IsTraceEnabled)
			{
				DvsMain.Log.Trace(StringTable.StringTable.GetHiddenString(18552));
			}

			IList<Preset> presetsByCategory = new List<Preset>();
			string category = this.presetCollection.Categories[e];

			foreach (Preset item in this.presetCollection.Presets)
			{
				if (item.Category == category)
				{
					presetsByCategory.Add(item);
				}
			}
			return presetsByCategory;
		}

		private void ApplyCommandLineOptions()
		{
			// Both buttons stay hidden during setup. Only cancel is shown and focused again at the
			// end.
			this.cancelButton.Visible = false;
			this.startButton.Visible = false;

			SysUtils.DisableClickSounds();

			UpdateProxySettings();

			// Ads parameters load on a background thread with the same UI culture. Nothing waits
			// for it to finish.
			Thread t = new Thread(new ThreadStart(AdsHelper.getAdsParams));
			t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			t.Start();

			this.connectionInfo.LoadItems();
			// The popular list is built only when no queue file exists yet.
			if (!File.Exists(this.connectionInfo.GetQueueFilePath()))
			{
				this.connectionInfo.PopularItems = this.BuildPopularList();
			}
			this.UpdatePopListMenu(this.connectionInfo.PopularItems);

			this.downloadList.Refresh();

			if (CommandLineHelper.ReadCmdArgs())
			{
				// PresetDIndex is one-based: a value from 1 to Count stores value minus 1, so 3
				// stores 2. Otherwise the default is written only if no value exists yet, which
				// keeps an earlier choice.
				if (CommandLineHelper.PresetDIndex > 0 && CommandLineHelper.PresetDIndex <= this.presetCollection2.Presets.Count)
				{
					GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), (object)(CommandLineHelper.PresetDIndex - 1));
				}
				else if (!GetProvider().containsKey(Defs.PN.DesiredVideoQuality.ToString()))
				{
					GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), (object)this.presetCollection2.DefaultPreset);
				}

				// PresetCIndex is one-based and is passed to SelectPreset as zero-based. A value
				// of 0 with DummyExtender selects the first combo item.
				if (CommandLineHelper.PresetCIndex > 0 && CommandLineHelper.PresetCIndex <= this.presetCollection.Presets.Count)
				{
					this.SelectPreset(CommandLineHelper.PresetCIndex - 1);
				}
				else if (CommandLineHelper.PresetCIndex == 0 && this.appExtender is DummyExtender)
				{
					this.presetComboBox.SelectedIndex = 0;
				}

				if (!string.IsNullOrEmpty(CommandLineHelper.OutputDir))
				{
					GetProvider().set(Defs.PN.OutputFolder.ToString(), CommandLineHelper.OutputDir);
					DvsMain.Log.Debug(StringTable.StringTable.GetHiddenString(18604) + CommandLineHelper.OutputDir);
				}
			}

			// AskToPastePlaylist is saved, turned off while the command-line URLs and URL file
			// load, then restored to its saved value below.
			bool askToPastePlaylist = GetProvider().getBool(PropertyNames.AskToPastePlaylist.ToString());
			GetProvider().set(PropertyNames.AskToPastePlaylist.ToString(), (object)false);

			if (!string.IsNullOrEmpty(CommandLineHelper.Urls))
			{
				this.LoadUrlList(CommandLineHelper.Urls, true, false, true, false, false);
			}

			if (!string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath))
			{
				this.ProcessPath(CommandLineHelper.UrlsFilePath, true, false);
			}

			GetProvider().set(PropertyNames.AskToPastePlaylist.ToString(), (object)askToPastePlaylist);

			if (GetProvider().getBool(PropertyNames.SaveHistory.ToString()))
			{
				// The argument is true only when neither URLs nor a URL file was given.
				this.RefreshItemList(string.IsNullOrEmpty(CommandLineHelper.Urls) && string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath));
			}

			this.cancelButton.Visible = true;
			this.cancelButton.Focus();

			this.UpdateButtons();
			this.UpdateEmptyState();

			// Clipboard text loads after the command-line URLs, only when auto-paste is enabled
			// and the clipboard holds text.
			if (GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString()) && Clipboard.ContainsText())
			{
				this.LoadUrlList(Clipboard.GetText(), true, false, true, false, false);
			}

			// When the notification is enabled and the check reports true, the dialog is shown. If
			// the limit option is also set, the connection count is set to the class's fixed
			// constant.
			if (GetProvider().getBool(PropertyNames.NotifyAboutRunningAvg.ToString()) &&
				Functions.checkForAVG())
			{
				this.ShowRunningAvgDialog();

				if (GetProvider().getBool(PropertyNames.LimitDownloadTo3threads.ToString()))
				{
					GetProvider().set(PropertyNames.NumberOfConnections.ToString(), (object)NR_OF_CONNECTIONS_IF_AVG_RUNNING);
				}
			}
		}
	}
}
