/*
 * Turns pasted or dropped text into download list entries for the main form. LoadUrlList splits
 * the text, drops file and malformed URLs, and checks duplicates through IsUrlAlreadyAdded. It
 * then has the dlhpr helper normalize each URL and sends the item to video detection or to the
 * playlist parser. Helper settings are pushed before any URL is handled, and list work runs under
 * syncLock2. SetUseCookies and the cookie prompt share the cookiesChanged flag and a registry
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices; // MethodImplAttribute to avoid function inlining
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.VideoUtils;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.TroubleShooter;
using PresetFx = AlnoZa.Presets;

using AlnoZa.YouTubeResources;

namespace FreeAllDownload {
	public partial class Main : DvsMain {

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsProgramSupported () {
			// The result depends only on the running program's ID. Two IDs also need a preset past
			// index 0, so index 0 or -1 (nothing selected) gives false. Three IDs always pass, and
			// every other ID gives false.
			bool res = false;
			int selectedIndex = presetComboBox.SelectedIndex;
			Programs.ID pid = Programs.GetProgramID (Id);
			switch (pid) {
			case Programs.ID.FreeDailymotionDownload:
			case Programs.ID.FreeYTVDownloaderClassic:
				res = selectedIndex > 0;
				break;
			case Programs.ID.FreeYouTubeToiPhoneConverter:
			case Programs.ID.FreeYouTubeToiPodConverter:
			case Programs.ID.FreeYouTubeToMP3ConverterClassic:
				res = true;
				break;
			case Programs.ID.FreeYouTubeToDVDConverter:
			case Programs.ID.FreeYouTubeUploader:
			case Programs.ID.FreeAudioCDToMP3Converter:
			case Programs.ID.FreeDVDVideoConverter:
			case Programs.ID.FreeAudioToFlashConverter:
			default:
				res = false;
				break;
			}
			return res;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private DialogResult ShowInfoMessage (string message) {
			// Always shows the same localized notice with an OK button, titled with the form's
			// text.
			string stringToDisplay = ModifiLocale("Cannot proceed with this link.");
			return MessageBoxEx.Show (this, stringToDisplay, ModifiLocale(Text),
							MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

		}




		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadUrlList(string szMessage, bool silent, bool forceVideo = false, bool checkDuplicates = true, bool addToPending = false, bool appendToEnd = false) {
			// Flow: push configuration to dlhpr, parse URLs, then under the lock create, normalize
			// and classify one list item per URL. A normalization failure or an embedded-content
			// page ends the whole call early.
			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("DoProcessMessageUrls ");
			if (string.IsNullOrEmpty(szMessage))
				return;

			int maxVideoCountForPlaylist = GetProvider().getInt(PropertyNames.MaxVideoCountForPlaylist.ToString());
			// An inactive copy is capped at 20 playlist videos, whatever the stored setting says.
			if (!m_bActivated)
				maxVideoCountForPlaylist = 20;
			dlhpr.setProperty(dlhpr.s_pszConfig_videoCountLimitForPlaylists, maxVideoCountForPlaylist.ToString());

			//Insert last preset index as default value
			int iLastUsedPresetIndex = GetProvider().getInt(Defs.PN.LastPresetIndex.ToString());
			dlhpr.setProperty(dlhpr.s_pszConfig_instagramType, iLastUsedPresetIndex.ToString());

			bool show3DFormats = GetProvider().Get(PropertyNames.Show3DFormats.ToString(), false);
			dlhpr.setProperty(dlhpr.s_pszConfig_optionsShow3DFormats, show3DFormats ? Message0Locale : Message1Locale);
			IList<string> urlsList = ParseUrls(szMessage);

			if (urlsList == null)
				return;

			// Count-change refreshes are held off until the loop ends, so the list is not
			// repainted once per inserted item.
			lock (syncLock2) {
				downloadList.RefreshUpdateOnItemCountChanged = false;
				DliItem firstListItem = null;
				bool addedAtLeastOneUrl = false;
				bool passedInvalidUrl = false;
				for (int i = 0; i < urlsList.Count; ++i) {
					string curLineTrimmed = urlsList[i];
					// A file URL only shows a warning; the else-if chain means no item is created
					// for it.
					if (isUrlFileUrl(curLineTrimmed)) {
						string info = curLineTrimmed.Substring(0, Math.Min(curLineTrimmed.Length, 70));
						if (info.Length != curLineTrimmed.Length) {
							info += FileUrlsEscapingLocale;
						}
						MessageBox.Show(ModifiLocale("File urls are not supported, do not add item with url:") + info, Text,
							MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					} else if (!IsValidUrl(curLineTrimmed)) {
						// Remembered so that a non-silent call can warn once, but only if nothing
						// else was added.
						passedInvalidUrl = true;
						continue;
					}
					else if (!checkDuplicates || IsUrlAlreadyAdded(curLineTrimmed)) {
						DliItem itemForDisplay = null;
						try {
							itemForDisplay = CreateItem(curLineTrimmed);
							// By default new items go to the top, so a multi-line paste shows the
							// last URL first; appendToEnd keeps input order.
							if (appendToEnd)
								downloadList.Items.Add(itemForDisplay);
							else
								downloadList.Items.Insert(0, itemForDisplay);
							if (addToPending)
								pendingItems2.Add(itemForDisplay);
						}
						catch (Exception ex) {
							downloadList.Refresh();
							ErrorHandler.HandleException(ex.Message);
							continue;
						}
						uint urlBufSize = 4000;
						StringBuilder URLBuf = new StringBuilder((int)urlBufSize);
						int urlType = 0;
						uint urlSubtype = 0;
						DliItemInfo itemForDlipr = itemForDisplay.UserData as DliItemInfo; // passes to dlipr wrapper
						uint urlId = 0;
						// addJob_raw writes the normalized URL into URLBuf, up to 4000 characters.
						// It also returns the type, subtype and job ID by reference; all of these
						// are read below.
						int retCode = dlhpr.addJob_raw (itemForDisplay.Url, URLBuf, urlBufSize, ref urlType, ref urlSubtype, ref urlId);
						if (retCode != 0) {
							DvsMain.Log.Info("URL  normalization issue: " + urlType + " " + urlSubtype);
							int DLIPR_INVALID_URL = 100014;
							if (retCode == DLIPR_INVALID_URL) {
								retCode = dlhpr.addJob_raw(
									itemForDisplay.Url, 
									URLBuf, urlBufSize, 
									ref urlType, ref urlSubtype, ref urlId);
								if (retCode != 0) {
									DvsMain.Log.Error("normalizeUrl() failed with code " + retCode);
								}
							}

							// A failure that remains marks the item Failed and reports it, then
							// leaves the method, so later URLs in this batch are not processed.
							if ((DvsMain.Log != null) && (retCode != 0)) {
								DvsMain.Log.Error("normalizeUrl() failed with code " + retCode);
								itemForDlipr.LastError = (uint)retCode; // good only for 7XXX error codes
								itemForDlipr.DownloadSpeed = 0;
								sendUserInteractionReport (itemForDisplay, itemForDlipr.LastError, Url2Locale);
								itemForDisplay.State = DliItem.ItemState.Failed;
								downloadList.Refresh(true);
								UpdateEmptyState ();
								return;
							}
						}
						string retStr = URLBuf.ToString();
						URLBuf = new StringBuilder((int)urlBufSize);

						// The placeholder item is removed and the resolved link is loaded by a
						// recursive silent call, appended at the end with duplicate checking. If
						// no link is found, the URL counts as invalid.
						if (urlType == 8192) {
							//this is a page with embedded content
							Cursor = Cursors.WaitCursor;
							dlhpr.parsePageWithEmbeddedLinks(retStr, URLBuf, urlBufSize);
							Cursor = Cursors.Default;
							string embeddurl = URLBuf.ToString();
							RemoveItem(itemForDisplay, false);
							if (string.IsNullOrEmpty(embeddurl)) {
								passedInvalidUrl = true;
								continue;
							}
							LoadUrlList(embeddurl, true, false, true, false, true);
							return;
						}

						//Adjust url
						itemForDisplay.Url = retStr;
						firstListItem = itemForDisplay;

						Cursor = Cursors.WaitCursor;
						// Loops only for urlType -7 while the shared UseCookies registry value is
						// 0 (a missing value reads as 1). Answering Yes writes 1, so the next pass
						// reads it back and breaks. No, or UseCookies already on, breaks at once.
						while (true) {
							if (cookiesChanged) cookiesChanged = false;
							if (urlType != -7) break;
							bool f = !(Regedit.ReadInt(false, Programs.GetRegKey (Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), 1) == 0);
							if (f) break;
							DialogResult ret=MessageBoxEx.Show(this,
								ModifiLocale("nRestart with cookies?\n\nTo download this video please ensure that nYou're logged in to your account on the video sharing site.nnClick 'Yes' to restart download now, click 'No' to try to download as usual."),
								this.Text,
								MessageBoxButtons.YesNo,
								MessageBoxIcon.Asterisk);

							if (ret != DialogResult.Yes) break;
							SetUseCookies(true);
							Thread.Sleep(1500);
						}
						Cursor = Cursors.Default;

						itemForDlipr.OriginalUrl = itemForDisplay.Url;
						itemForDlipr.UrlType = urlType;
						itemForDlipr.Id = urlId;
						if (
							!string.IsNullOrEmpty(retStr) &&
							!retStr.Equals(itemForDisplay.Url)) {
							itemForDisplay.Url = retStr;
							DvsMain.Log.Info("URL Correction: URL has been translated from " + itemForDisplay.Url);
						}

						// Types -1 to -3 mark the item Failed with error 1000. A user-friendly
						// message for that code is used, or the fixed fallback if there is none;
						// an existing message is kept.
						if (
							urlType == -3 ||
							urlType == -2 ||
							urlType == -1) {
							itemForDlipr.LastError = 1000;
							if (string.IsNullOrEmpty(itemForDlipr.LastErrorMessage)) {
								var temp = GeneralRetCode.ToUserFriendlyErrorMessage ((int)itemForDlipr.LastError);
								if (string.IsNullOrEmpty(temp)) {
									temp = "Incorrect URL or item unavailable";
								}
								itemForDlipr.LastErrorMessage = temp;
							}

							sendUserInteractionReport (itemForDisplay, itemForDlipr.LastError, YourLinkIsNotCorrectLocale);
							itemForDisplay.State = DliItem.ItemState.Failed;
						} else {
							// forceVideo skips classification. Otherwise a playlist-capable URL
							// with subtype 1 follows the PasteVideoAsPlaylist setting, after an
							// optional confirmation. For example, with that setting false it is
							// treated as a single video.
							bool defaultSetting = forceVideo;
							if (!defaultSetting) {
								bool isPlaylist = IsSupportedUrlType((AlnoZa.dlhpr_extern.UrlType)itemForDlipr.UrlType);
								if (isPlaylist && (urlSubtype == 1) /*auto*/) {
									bool askToPastePlaylist = GetProvider().getBool(PropertyNames.AskToPastePlaylist.ToString());
									DvsMain.Log.Debug("Getting AskToPastePlaylist: " + askToPastePlaylist);
									if (GetProvider().getBool(PropertyNames.AskToPastePlaylist.ToString())) {
										ConfirmPasteAsPlaylist(itemForDisplay.Url);
									}
									defaultSetting = !GetProvider().getBool(PropertyNames.PasteVideoAsPlaylist.ToString());
								} else {
									defaultSetting = !isPlaylist;
								}
							}
							if(defaultSetting){
								itemForDisplay.Kind=DliItem.ItemKind.Video;
								CreateDetectHelper().AddTask(itemForDisplay, VideoDownloadHelper.Mode.Detect, 0);
							}
							else{
								// The playlist URL is normalized again into a fresh buffer. On
								// success the new URL, type and subtype replace the item's values;
								// on failure the subtype from addJob_raw is kept.
								urlBufSize = 4000;
								URLBuf = new StringBuilder((int)urlBufSize);
								int response = urlType;
								int urlSubtypeLocal = (int)urlSubtype;
								int retCCode = dlhpr.normalizePlaylistUrl(urlId, itemForDisplay.Url, ref response, ref urlSubtypeLocal, URLBuf, urlBufSize);
								if (retCCode == 0) {
									URLBuf.ToString();
									itemForDisplay.Url = URLBuf.ToString();
									itemForDlipr.UrlType = response;
									itemForDlipr.UrlSubtype = urlSubtypeLocal;
								} else {
									itemForDlipr.UrlSubtype = (int)urlSubtype;
								}
								itemForDlipr.OriginalUrlSubtype = (int)urlSubtype;
								itemForDisplay.Kind = DliItem.ItemKind.Playlist;
								itemForDisplay.State=DliItem.ItemState.Opening;
								GetPlaylistParser().AddTask(itemForDlipr.Id,
									itemForDisplay.Url,
									itemForDlipr.UrlType, urlSubtypeLocal);
							}
						}

						addedAtLeastOneUrl = true;

						URLBuf.Remove(0, URLBuf.Length);
						URLBuf = null;

						// The download thread is started after each added URL, not once per batch.
						if (DvsMain.Log != null) {
							UpdateEmptyState ();
							StartDownloadThread();
						} else
							ForceInvalidate(this);
					}
				}
				refreshOptions();
				// When nothing was added and some input was invalid, a non-silent call shows the
				// notice and returns at once.
				if (!addedAtLeastOneUrl) {
					if (passedInvalidUrl && !silent) {
						ShowInfoMessage("");
						return;
					}
				}
				downloadList.RefreshUpdateOnItemCountChanged = true;
				// Scrolls back to the top and selects the last item that was normalized, which in
				// the default insert-at-top order is the top row.
				downloadList.Position = 0;
				downloadList.Refresh(true);
				if (firstListItem != null) {
					downloadList.SelectItem(firstListItem);
					downloadList.Refresh(true);
				}
				if (DvsMain.Log != null)
					DvsMain.Log.Debug("URLs list was processed");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetUrlFileName(string url) {
			return GeneralUtils.GetFileNameWithoutExtension(url.Substring(url.LastIndexOf('/') + 1));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsValidUrl(string message)
		{
			int found;
			if (message.Length < 5)
				return false;
			found = message.IndexOf("://");
			if (found < 3)
				return false;
			if (message.Length - found < 2)
				return false;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsUrlAlreadyAdded(string url)
		{
			if (DvsMain.Log.IsDebugEnabled)
				DvsMain.Log.Debug("Checking whether URL is already in the list");
			// Only items not in connectionInfo.QueueItems count as duplicates. On the first match
			// the user is asked, and the stored PasteAddedUrls setting decides; with no match the
			// URL may be added.
			foreach (DliItem item in downloadList.Items)
			{
				if (url == item.Url && connectionInfo.QueueItems.IndexOf(item) < 0)
				{
					ConfirmPasteUrls(url, item.Title);
					return GetProvider().getBool(PropertyNames.PasteAddedUrls.ToString());
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetUseCookies(bool enable) {
			// Stores 1 or 0 under the FreeStudio registry key, which the cookie prompt loop in
			// LoadUrlList reads. cookiesChanged is cleared again by that loop on its next pass.
			Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), enable ? 1 : 0);
			cookiesChanged = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TrySplitUrls(string szMessage, out IList<string> urlsList) {
			urlsList = new List<string>();
			// Splits on CR, LF and tab, then trims each piece and keeps only the non-empty ones.
			// It returns false only when the split yields nothing. Whitespace-only input such as "
			// " still returns true, with an empty list.
			var urlsArr = szMessage.Split(new string[] { "\n", "\r", "\r\n", "\t" }, StringSplitOptions.RemoveEmptyEntries);
			if (urlsArr.Length <= 0) {
				return false;
			}
			foreach (var curLine in urlsArr) {
				string curLineTrimmed = curLine.Trim();
				if (!string.IsNullOrEmpty(curLineTrimmed)) {
					urlsList.Add(curLineTrimmed);
				}
			}

			return true;
		}
	}
}
