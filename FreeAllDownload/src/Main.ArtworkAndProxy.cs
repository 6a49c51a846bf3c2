/*
 * Handles the main form's culture-dependent prompt text, artwork and tag writing for converted
 * items, the download slot count, site credentials and proxy setup. For artwork,
 * ApplyArtworkToConversion applies the conversion settings and fills in an output path. It then
 * uses an existing artwork file or saves the item's thumbnail through DownloadThumbnailToTemp,
 * records which artwork is usable, and hands off to WriteConversionInfoFile to write tags into the
 * output file. UpdateProxySettings reads the proxy settings, passes them to dlhpr.init and sets
 * the process-wide WebRequest default proxy. AskAboutProxyLogin moves itself onto the UI thread
 * before showing its dialog.
 */
using System;
using System.IO;
using System.Resources;
using System.Xml.Serialization;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using AlnoZa.RockIdHelper;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.TroubleShooter;
using AlnoZa.VideoUtils;
using FreeAllDownload.Properties;
using AlnoZa.Presets;
using AlnoZa.Resources;

using TagAdapter;

namespace FreeAllDownload
{
	public partial class Main : AlnoZa.AppFx.DvsMain
	{
		/// <summary>
		/// Chooses one of three table strings by the current culture. Two cultures are matched by
		/// exact string equality, and every other culture gets the default entry. The result is the
		/// first message shown by ShowBrowserPrompt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetLocaleSuffix()
		{
			string text = "";
			string culture = locMgr.CurrentCulture;
			if (culture == StringTable.Get(6764))
			{
				text = StringTable.Get(6792);
			}
			else if (culture == StringTable.Get(6778))
			{
				text = StringTable.Get(6904);
			}
			else
			{
				text = StringTable.Get(7044);
			}
			return text;
		}

		/// <summary>
		/// Makes the same three-way culture choice as GetLocaleSuffix but uses its own table
		/// entries. It supplies the second message of ShowBrowserPrompt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetLocaleCode()
		{
			string text = "";
			string culture = locMgr.CurrentCulture;
			if (culture == StringTable.Get(7180))
			{
				text = StringTable.Get(7208);
			}
			else if (culture == StringTable.Get(7194))
			{
				text = StringTable.Get(7506);
			}
			else
			{
				text = StringTable.Get(7904);
			}
			return text;
		}

		/// <summary>
		/// Shows two prompts. No or Cancel on the first returns false at once. Yes opens a fixed
		/// URL and then shows the second prompt, and the method returns true only if that one gets
		/// OK. A non-zero result from OpenUrlInBrowser is logged but does not stop the second
		/// prompt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ShowBrowserPrompt()
		{
			string firstMessage = GetLocaleSuffix();
			string secondMessage = GetLocaleCode();

			if (System.Windows.Forms.MessageBox.Show(this, firstMessage, System.Windows.Forms.Application.ProductName,
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk) != DialogResult.Yes)
			{
				return false;
			}

			if (AlnoZa.Utils.NetUtils.OpenUrlInBrowser(StringTable.Get(8214)) != 0)
			{
				AlnoZa.AppFx.DvsMain.Log.Error(StringTable.Get(8300));
			}

			return System.Windows.Forms.MessageBox.Show(this, secondMessage, System.Windows.Forms.Application.ProductName,
					MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK;
		}

		/// <summary>
		/// The value is truncated to an int, so 12.7 becomes 12. A debug line is logged when it is
		/// more than 10 above the stored count. Base and offset are both zero, so only one
		/// dictionary key is used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void UpdateThrottleCounter(double value)
		{
			ulong baseKey = 0ul;
			ulong offset = 0ul;
			ulong key = baseKey + offset;
			int current = (int)value;

			// Seeding the key keeps the indexer reads below from throwing KeyNotFoundException.
			if (!ItemCounts.ContainsKey(key))
			{
				ItemCounts.Add(key, 0);
			}

			// A value that has dropped below the stored count resets the baseline to zero. For
			// example, a stored 40 with a current 5 becomes 0.
			if (ItemCounts[key] > current)
			{
				ItemCounts[key] = 0;
			}

			if (current - ItemCounts[key] > 10)
			{
				LogDiagnosticDetails(string.Concat(new object[] { StringTable.Get(8376), offset, StringTable.Get(8456), baseKey.ToString(), StringTable.Get(8462) }),
					StringTable.Get(8470), "", (float)value);
				ItemCounts[key] = current;
			}

			ItemCounts[key] = 0;
		}

		/// <summary>
		/// Needs item.UserData to be a DliItemInfo, because the "as" cast yields null otherwise and
		/// reading OutputFolder then throws. A null or empty output folder falls back to the system
		/// temp path. The table suffix is appended after GetTempFileName builds the name. Any
		/// exception while saving returns null rather than a path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string DownloadThumbnailToTemp(AlnoZa.Utils.DliItem item)
		{
			AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(8486));

			string folder = (item.UserData as AlnoZa.Utils.DliItemInfo).OutputFolder;
			if (String.IsNullOrEmpty(folder))
			{
				folder = Path.GetTempPath();
			}

			string filePath = string.Concat(
				AlnoZa.Utils.FileUtils.GetTempFileName(item.Title, folder, string.Concat(StringTable.Get(8520), item.Title)),
				StringTable.Get(8544));

			try
			{
				item.Thumbnail.Save(filePath);
			}
			catch
			{
				AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(8556));
				return null;
			}
			return filePath;
		}

		/// <summary>
		/// Does no work at all unless debug logging is enabled. The line holds the text and the
		/// status. It then adds the file path, or a fixed entry when the path is null or empty.
		/// Progress is added only when it is above zero, so 0% is left out.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void LogDiagnosticDetails(string strLogText, string status, string filePath, float fProgressPercents)
		{

			System.Text.StringBuilder sbLogText = null;

			if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
			{
				sbLogText = new System.Text.StringBuilder(strLogText);
				sbLogText.AppendFormat(StringTable.Get(8694), status);

				if (String.IsNullOrEmpty(filePath)) sbLogText.Append(StringTable.Get(8722));
				else {
					sbLogText.AppendFormat(StringTable.Get(8708), filePath);
				}

				if (fProgressPercents>0.0f)
				{
					sbLogText.AppendFormat(StringTable.Get(8728), (object)fProgressPercents);
				}
				AlnoZa.AppFx.DvsMain.Log.Debug(sbLogText.ToString());

				sbLogText.Length = 0;
				sbLogText.Capacity = 0;
				sbLogText = null;
			}
		}

		/// <summary>
		/// Items whose selected format is JPEG return at once, with no settings applied and no tag
		/// writing. Any exception inside the try is swallowed, so WriteConversionInfoFile still
		/// runs even when artwork setup failed part way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void ApplyArtworkToConversion(AlnoZa.Utils.DliItem cram)
		{
			AlnoZa.Utils.VssHelpers.StreamDef sd = (cram.UserData as AlnoZa.Utils.DliItemInfo).GetSelectedFormat();
			if ((null != sd)
				&& (sd.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG))
			{
				return;
			}

			try
			{
				ApplyConversionSettings(cram);

				AlnoZa.Utils.ConversionInfo convInfo =
					(cram.UserData as AlnoZa.Utils.DliItemInfo).ConvItem.Info as AlnoZa.Utils.ConversionInfo;

				// Filled in only while the path is still empty, so a path that is already set is
				// kept. The after-conversion name is preferred, and the after-downloading name is
				// used when it is null or empty.
				if (String.IsNullOrEmpty((cram.UserData as AlnoZa.Utils.DliItemInfo).ConvItem.OutFilePath))
				{
					(cram.UserData as AlnoZa.Utils.DliItemInfo).ConvItem.OutFilePath =
						String.IsNullOrEmpty((cram.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterConversion)
							? (cram.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterDownloading
							: (cram.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterConversion;
				}

				// An existing artwork file on the item is used first; otherwise the thumbnail is
				// saved. If saving returns null, File.Exists(null) is false, so the frame fallback
				// is chosen below.
				string strYTArtworkPath = File.Exists(cram.YTArtworkPath)
					? cram.YTArtworkPath
					: DownloadThumbnailToTemp(cram);
				if (!File.Exists(strYTArtworkPath))
				{
					convInfo.Artworks.UsableArtwork =
						AlnoZa.Utils.ArtworkType.FrameAsArtwork;
				}
				else
				{
					((cram.UserData as AlnoZa.Utils.DliItemInfo).ConvItem.Info as AlnoZa.Utils.ConversionInfo)
						.Artworks.Add(
							AlnoZa.Utils.ArtworkType.FromYoutube,
							strYTArtworkPath);

					convInfo.Artworks.UsableArtwork = AlnoZa.Utils.ArtworkType.FromYoutube;
				}
			}
			catch
			{
			}

			WriteConversionInfoFile
				((cram.UserData as AlnoZa.Utils.DliItemInfo).ConvItem);
		}

		/// <summary>
		/// When the auto-complete tags setting is on, tags are handled by ProcessConversionTags.
		/// Otherwise the artwork file name comes from the usable artwork chosen earlier. Tags are
		/// written only when the output path is set, and writer exceptions are logged at debug
		/// level and not rethrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void WriteConversionInfoFile(AlnoZa.Utils.ConversionItem item)
		{
			AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(8618));

			AlnoZa.Utils.ConversionInfo convInfo = item.Info as AlnoZa.Utils.ConversionInfo;

			if (this.GetProvider ().getBool(
				((object)AlnoZa.AppFxApi.Defs.PN.AutoCompleteTags).ToString()))
			{
				// Enter and Exit in try/finally act as a lock statement on cachedResult.
				// Concurrent callers run ProcessConversionTags one at a time, and the lock is
				// released even if it throws.
				object thisLock = cachedResult;
				Monitor.Enter(thisLock);
				try
				{
					ProcessConversionTags
						(item);
				}
				finally
				{
					Monitor.Exit(thisLock);
				}
			}
			else
			{
				convInfo.ArtworkFileName  = convInfo.Artworks.GetUsableArtworkFile();
			}

			try
			{
				if (String.IsNullOrEmpty(item.OutFilePath) == false)
				{
					GetMediaTagsWriter().Write(item.OutFilePath, convInfo);
				}
			}
			catch (Exception e)
			{
				AlnoZa.AppFx.DvsMain.Log.Debug(string.Concat(StringTable.Get(8648), GetExceptionMessage(e)));
			}
		}

		/// <summary>
		/// Before activation exactly one slot is returned. After activation the stored slot setting
		/// is used, with defaultSlotCount when it is not set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		int GetDownloadSlotCount()
		{
			if (this.m_bActivated)
			{
				return GetProvider().get<int>(((object)Main.PropertyNames.SlotsForContentDownload).ToString(), defaultSlotCount);
			}
			else
			{
				return 1;
			}

		}

		#region Private and protected methods of Main
		/// <summary>
		/// The stored login is passed to dlhpr, with null mapped to an empty string. The password
		/// setting goes through ecdc.make with its own property name as an argument, and a null
		/// result is likewise passed as an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void ApplyNicoVideoCredentials()
		{
			AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(8742));
			dlhpr.setProperty( StringTable.Get(8796) ,
						GetProvider().getString(((object)Main.PropertyNames.NicoVideoLogin).ToString()) ?? "") ;

			dlhpr.setProperty(StringTable.Get(8812),
					ecdc.make(GetProvider().getString(((object)Main.PropertyNames.NicoVideoPasswd).ToString()),((object)Main.PropertyNames.NicoVideoPasswd).ToString(), false) ?? "");

		}

		/// <summary>
		/// Proxy mode 0 leaves all four values empty. That sends an empty address to dlhpr.init and
		/// clears the default web proxy. Any other mode reads the system-proxy keys for SystemProxy
		/// and the manual proxy keys otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void UpdateProxySettings()
		{
			AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(8828));
			try
			{
				AlnoZa.Utils.NetUtils.ProxyConfiguration iProxyConfig =
					(AlnoZa.Utils.NetUtils.ProxyConfiguration)GetProvider().getInt(((object)AlnoZa.AppFxApi.Defs.CommonPN.UseProxy).ToString());


				string userName = (int)iProxyConfig==0 ? "" : GetProvider().getString(
					iProxyConfig==AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy
							? ((object)AlnoZa.AppFxApi.Defs.PN.SystemProxyUserName).ToString()
							: ((object)AlnoZa.AppFxApi.Defs.PN.ProxyUserName).ToString());

				string userPass = (int)iProxyConfig==0 ? "" : GetProvider().getString(
					iProxyConfig==AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy
							? ((object)AlnoZa.AppFxApi.Defs.PN.SystemProxyPassword).ToString()
							: ((object)AlnoZa.AppFxApi.Defs.PN.ProxyPassword).ToString());

				string proxyAddr = (int)iProxyConfig==0 ? "" : GetProvider().getString(
					iProxyConfig==AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy
							? ((object)AlnoZa.AppFxApi.Defs.PN.SystemProxyAddress).ToString()
							: ((object)AlnoZa.AppFxApi.Defs.PN.ProxyAddress).ToString());

				string proxyPort = (int)iProxyConfig==0 ? "" : GetProvider().getString(
					iProxyConfig==AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy
							? ((object)AlnoZa.AppFxApi.Defs.PN.SystemProxyPort).ToString()
							: ((object)AlnoZa.AppFxApi.Defs.PN.ProxyPort).ToString());

				int nProxyPort = 80;
				int.TryParse(proxyPort , out nProxyPort);



				// dlhpr gets the port as the raw stored string, not a parsed number.
				dlhpr.init( proxyAddr,
							proxyPort,
							userName,
							userPass);

				if (!String.IsNullOrEmpty(proxyAddr))
				{
					// The address goes in as stored: a digits-only filter would strip host names and dots.
					string strProxyAddress = string.Concat(StringTable.Get(8878), proxyAddr, StringTable.Get(8896), proxyPort.ToString());
					Uri proxyUri = null;
					try
					{
						// A parse failure is logged and execution continues with proxyUri still
						// null.
						proxyUri = new Uri(strProxyAddress);
					}
					catch (Exception e)
					{
						AlnoZa.AppFx.DvsMain.Log.Error(string.Concat(StringTable.Get(8902), e.ToString()));
					}

					// Credentials are attached only when a user name is set. With bypassOnLocal
					// false, local addresses also go through the proxy.
					if (!String.IsNullOrEmpty(userName))
					{
						WebRequest.DefaultWebProxy
							= new WebProxy(proxyUri, false, null, new NetworkCredential(userName, userPass));
					}
					else
					{
						WebRequest.DefaultWebProxy = new WebProxy(proxyUri);
					}
				}
				else
				{
					// Setting null clears the process-wide default proxy that WebRequest uses.
					WebRequest.DefaultWebProxy = null;
				}
			}
			catch (Exception e)
			{
				AlnoZa.AppFx.DvsMain.Log.Error(string.Concat(StringTable.Get(8962), GetExceptionMessage(e)));
			}

			AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(9030));
		}

		/// <summary>
		/// Off the UI thread, the method calls itself again through Invoke with its arguments boxed
		/// in an array. The ref values are read back from that array afterwards, since the
		/// UI-thread call writes them there. Any dialog result except Cancel counts as true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool AskAboutProxyLogin(ref bool bRememberPasswd,
													ref string userName,
													ref string passwd,
													string proxyServer)
		{
			bool result;
			AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(9080));
			if (InvokeRequired)
			{
				object[] args = new object[4];
				args[0] = bRememberPasswd;
				args[1] = userName;
				args[2] = passwd;
				args[3] = proxyServer;
				result = Convert.ToBoolean(Invoke(new AlnoZa.AppFx.DvsMain.AskAboutProxyLoginDelegate(AskAboutProxyLogin), args));
				bRememberPasswd = Convert.ToBoolean(args[0]);
				userName = (string)args[1];
				passwd = (string)args[2];
			}
			else
			{
				AuthenticationForm authDlg = new AuthenticationForm(this);
				result = (authDlg.ShowAuthenticationForm(
							ref userName,
							ref passwd, proxyServer, ref bRememberPasswd)
					!= System.Windows.Forms.DialogResult.Cancel);
			}
			AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.Get(9128));
			return result;
		}
		#endregion
	}
}
