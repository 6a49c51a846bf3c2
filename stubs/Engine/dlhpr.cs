// Replaces the native download engine (dlhpr.dll behind AlnoZa.Utils.dlhpr): detection, playlist
// parsing and downloading over plain HTTP with System.Net; frame size and duration come from ffprobe.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AlnoZa.AppFx;
using AlnoZa.dlhpr_extern;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The download engine. A job is one URL the program added (addJob_raw); detection
    /// (getMediaUrlInfo_raw) writes its media as a JSON object that VideoInfoDeserializer reads.
    /// A download (download) runs on its own thread and is polled with getProgress. Text goes back
    /// in the callers' StringBuilders as plain .NET strings, cut at the capacity they pass.
    /// </summary>
    public static class dlhpr
    {
        public static string s_pszConfig_downloadThreadCount = "downloadThreadCount";
        public static string s_pszConfig_maxDownloadSpeed = "maxDownloadSpeed";
        public static string s_pszConfig_videoCountLimitForPlaylists = "videoCountLimitForPlaylists";
        public static string s_pszConfig_instagramType = "instagramType";
        public static string s_pszConfig_optionsShow3DFormats = "optionsShow3DFormats";

        // Engine result codes, as VssErrCodes maps them: HTTP status codes pass as they are.
        private const int ErrUnknown = 1;
        private const int ErrGetVideoInfoFailed = 1000;
        private const int ErrInvalidUrl = 100014;
        private const int ErrTimeout = 12002;
        private const int ErrNameNotResolved = 12007;
        private const int ErrCancelled = 12017;
        private const int ErrCannotConnect = 12029;

        /// <summary>addJob_raw's type for a page that only embeds other pages.</summary>
        private const int UrlTypeEmbeddedLinks = 8192;
        /// <summary>addJob_raw's type for a page linking several media files, or an .m3u/.m3u8 list.</summary>
        private const int UrlTypePlaylist = (int)UrlType.k_DM_URL_PLIST;

        private static readonly ILogWriter log = Logger.GetLogger("dlhpr");
        private static readonly object sync = new object();
        private static readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private static readonly Dictionary<uint, string> jobs = new Dictionary<uint, string>();
        private static readonly Dictionary<uint, Transfer> transfers = new Dictionary<uint, Transfer>();
        private static uint lastId;
        private static IWebProxy proxy;
        private static string parseUrl;
        private static HttpWebRequest parseRequest;

        private static readonly Regex TitleRx = new Regex(@"<title[^>]*>(.*?)</title\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex PlayerRx = new Regex(@"<(video|audio)\b([^>]*)>(.*?)</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex SourceRx = new Regex(@"<source\b([^>]*)>", RegexOptions.IgnoreCase);
        private static readonly Regex LinkRx = new Regex(@"<a\b([^>]*)>", RegexOptions.IgnoreCase);
        private static readonly Regex EmbedRx = new Regex(@"<(?:iframe|embed)\b([^>]*)>", RegexOptions.IgnoreCase);
        private static readonly Regex UrlInTextRx = new Regex(@"(?:https?://|www\.|file:)[^\s""'<>]+", RegexOptions.IgnoreCase);

        /// <summary>One running, paused, finished or failed download.</summary>
        private class Transfer
        {
            public uint Id;
            public string Url;
            public string Path;
            public string Cookies;
            public long Done;
            public volatile int Error;
            public volatile bool Finished;
            public volatile bool Paused;
            public volatile bool Stopped;
            public HttpWebRequest Request;
            public Thread Thread;
        }

        /// <summary>What one GET of a URL told: headers, and for a page or a list its text and links.</summary>
        private class Page
        {
            public Uri Address;
            public string ContentType = "";
            public long Length;
            public string UploadDate = "";
            public bool IsHtml;
            public bool IsList;
            public string Text;
            public string Title;
            public string Thumbnail;
            public List<List<string>> Media = new List<List<string>>();
            public List<string> Embedded = new List<string>();
        }

        /// <summary>What ffprobe found in a media URL.</summary>
        private class Probe
        {
            public uint Width;
            public uint Height;
            public double Duration;
            public bool HasVideo;
            public bool HasAudio;
        }

        /// <summary>Sets the proxy for every request; an empty address means a direct connection.</summary>
        public static int init(string proxyAddr, string proxyPort, string user, string pass)
        {
            IWebProxy value = null;
            if (!string.IsNullOrEmpty(proxyAddr))
            {
                WebProxy webProxy = new WebProxy(string.IsNullOrEmpty(proxyPort) ? proxyAddr : proxyAddr + ":" + proxyPort);
                if (!string.IsNullOrEmpty(user))
                {
                    webProxy.Credentials = new NetworkCredential(user, pass);
                }
                value = webProxy;
            }
            lock (sync)
            {
                proxy = value;
            }
            return 0;
        }

        public static int setProperty(string name, string value)
        {
            lock (sync)
            {
                properties[name] = value;
            }
            return 0;
        }

        private static long GetLongProperty(string name)
        {
            string value;
            long number;
            lock (sync)
            {
                properties.TryGetValue(name, out value);
            }
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
        }

        /// <summary>
        /// Normalises the URL into outUrl and makes a job for it. The type is 0 for a single media
        /// file or page, the playlist type for a page linking several media files or an .m3u list,
        /// and 8192 for a page that only embeds other pages.
        /// </summary>
        public static int addJob_raw(string url, StringBuilder outUrl, uint cap, ref int urlType, ref uint subtype, ref uint jobId)
        {
            string address = NormalizeUrl(url);
            if (address == null)
            {
                return ErrInvalidUrl;
            }
            urlType = KindOf(address);
            subtype = 0;
            Put(outUrl, address, cap);
            lock (sync)
            {
                jobId = ++lastId;
                jobs[jobId] = address;
            }
            log.Debug("addJob " + jobId + " type " + urlType + ": " + address);
            return 0;
        }

        public static void dlhpr_removeJob(uint jobId)
        {
            lock (sync)
            {
                jobs.Remove(jobId);
            }
        }

        public static int normalizePlaylistUrl(uint jobId, string url, ref int urlType, ref int subtype, StringBuilder outUrl, uint cap)
        {
            string address = NormalizeUrl(url);
            if (address == null)
            {
                return ErrInvalidUrl;
            }
            Put(outUrl, address, cap);
            return 0;
        }

        /// <summary>
        /// Detects the job's media and writes it to buf as JSON: title, duration, thumbnail,
        /// cookies, user, upload_date, plugin and streams (url, format, width, height, size,
        /// format_id). A media URL is one stream; a page gives the formats of the first media it
        /// plays or links. On failure buf holds the marked error text and the code is returned.
        /// </summary>
        public static int getMediaUrlInfo_raw(uint jobId, StringBuilder buf, uint cap)
        {
            string url;
            lock (sync)
            {
                jobs.TryGetValue(jobId, out url);
            }
            if (url == null)
            {
                return Fail(buf, cap, ErrGetVideoInfoFailed, "No job " + jobId);
            }
            try
            {
                CookieContainer jar = new CookieContainer();
                Page page = Fetch(url, jar, false);
                List<string> urls = new List<string>();
                string title = page.Title;
                if (page.IsHtml)
                {
                    if (page.Media.Count > 0)
                    {
                        urls = page.Media[0];
                    }
                }
                else if (!page.IsList)
                {
                    urls.Add(page.Address.AbsoluteUri);
                }
                if (urls.Count == 0)
                {
                    return Fail(buf, cap, ErrGetVideoInfoFailed, "No media found at " + url);
                }
                if (string.IsNullOrEmpty(title))
                {
                    title = NameOf(page.Address);
                }

                JArray streams = new JArray();
                double duration = 0;
                string uploadDate = "";
                foreach (string streamUrl in urls)
                {
                    Page media = page.IsHtml ? Fetch(streamUrl, jar, false) : page;
                    Probe probe = RunProbe(streamUrl);
                    if (duration == 0)
                    {
                        duration = probe.Duration;
                    }
                    if (uploadDate.Length == 0)
                    {
                        uploadDate = media.UploadDate;
                    }
                    streams.Add(new JObject(
                        new JProperty("url", streamUrl),
                        new JProperty("format", FormatOf(media, probe).ToString()),
                        new JProperty("width", probe.Width),
                        new JProperty("height", probe.Height),
                        new JProperty("size", media.Length > 0 ? media.Length : 0),
                        new JProperty("format_id", "")));
                }

                JObject info = new JObject(
                    new JProperty("title", title),
                    new JProperty("duration", (int)Math.Round(duration)),
                    new JProperty("thumbnail", page.Thumbnail ?? ""),
                    new JProperty("cookies", jar.GetCookieHeader(new Uri(urls[0]))),
                    new JProperty("user", ""),
                    new JProperty("upload_date", uploadDate),
                    new JProperty("plugin", 0),
                    new JProperty("streams", streams));
                Put(buf, info.ToString(Formatting.None), cap);
                log.Debug("detected " + streams.Count + " stream(s): " + url);
                return 0;
            }
            catch (WebException ex)
            {
                return Fail(buf, cap, CodeOf(ex), ex.Message);
            }
            catch (Exception ex)
            {
                return Fail(buf, cap, ErrGetVideoInfoFailed, ex.Message);
            }
        }

        /// <summary>This engine finds no caption tracks: the list is empty.</summary>
        public static int getCcUrls(uint jobId, StringBuilder buf, uint cap)
        {
            buf.Length = 0;
            return 0;
        }

        /// <summary>
        /// Reads a playlist: an .m3u/.m3u8 list, or a page linking several media files (the first
        /// URL of each). info gets the title and thumbnail lines, urls the entries, both split on
        /// the separator that Main.ProcessUrlEntry splits on. At most videoCountLimitForPlaylists
        /// entries are given.
        /// </summary>
        public static int parsePlaylist(string url, int origUrlType, int subType, StringBuilder info, uint infoCap, StringBuilder urls, uint urlsCap)
        {
            Page page;
            lock (sync)
            {
                parseUrl = url;
            }
            try
            {
                page = Fetch(url, new CookieContainer(), true);
            }
            catch (WebException ex)
            {
                return CodeOf(ex);
            }
            catch (Exception ex)
            {
                log.Error("parsePlaylist " + url + ": " + ex.Message);
                return ErrGetVideoInfoFailed;
            }
            finally
            {
                lock (sync)
                {
                    parseUrl = null;
                    parseRequest = null;
                }
            }

            List<string> entries = new List<string>();
            if (page.IsList)
            {
                foreach (string line in page.Text.Split('\n'))
                {
                    string entry = line.Trim().StartsWith("#") ? null : Resolve(page.Address, line.Trim());
                    if (entry != null)
                    {
                        entries.Add(entry);
                    }
                }
            }
            else if (page.IsHtml)
            {
                foreach (List<string> group in page.Media)
                {
                    entries.Add(group[0]);
                }
            }
            long limit = GetLongProperty(s_pszConfig_videoCountLimitForPlaylists);
            if (limit > 0 && entries.Count > limit)
            {
                entries.RemoveRange((int)limit, entries.Count - (int)limit);
            }

            string separator = global::StringTable.StringTable.GetString(11662);
            List<string> meta = new List<string>();
            meta.Add(global::StringTable.StringTable.GetString(11668) + global::StringTable.StringTable.GetString(11684)
                + (string.IsNullOrEmpty(page.Title) ? NameOf(page.Address) : page.Title));
            if (!string.IsNullOrEmpty(page.Thumbnail))
            {
                meta.Add(global::StringTable.StringTable.GetString(11710) + global::StringTable.StringTable.GetString(11726) + page.Thumbnail);
            }
            Put(info, string.Join(separator, meta.ToArray()), infoCap);
            Put(urls, string.Join(separator, entries.ToArray()), urlsCap);
            return entries.Count > 0 ? 0 : ErrGetVideoInfoFailed;
        }

        /// <summary>Cancels the playlist being read, if its URL is url; null cancels any.</summary>
        public static void stopParsingPlaylist(string url)
        {
            lock (sync)
            {
                if (parseRequest != null && (url == null || url == parseUrl))
                {
                    parseRequest.Abort();
                }
            }
        }

        /// <summary>Writes the pages that the page at url embeds, one a line.</summary>
        public static void parsePageWithEmbeddedLinks(string url, StringBuilder outText, uint cap)
        {
            try
            {
                Page page = Fetch(url, new CookieContainer(), false);
                Put(outText, string.Join("\n", page.Embedded.ToArray()), cap);
            }
            catch (Exception ex)
            {
                log.Error("parsePageWithEmbeddedLinks " + url + ": " + ex.Message);
                Put(outText, "", cap);
            }
        }

        /// <summary>Writes the http(s), www. and file: addresses found in text, split on the separator Main.ParseUrls splits on.</summary>
        public static void parseUrlsFromText(string text, StringBuilder outText, uint cap)
        {
            List<string> found = new List<string>();
            foreach (Match match in UrlInTextRx.Matches(text ?? ""))
            {
                string value = match.Value.TrimEnd('.', ',', ';');
                found.Add(value.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + value : value);
            }
            Put(outText, string.Join(global::StringTable.StringTable.GetString(11890), found.ToArray()), cap);
        }

        /// <summary>Starts downloading streamUrl into the UTF-8 path outPath; returns the download id.</summary>
        public static uint download(string streamUrl, byte[] outPath, string cookies)
        {
            Transfer transfer = new Transfer();
            transfer.Url = streamUrl;
            transfer.Path = Encoding.UTF8.GetString(outPath).TrimEnd('\0');
            transfer.Cookies = cookies;
            lock (sync)
            {
                transfer.Id = ++lastId;
                transfers[transfer.Id] = transfer;
            }
            log.Debug("download " + transfer.Id + ": " + streamUrl + " -> " + transfer.Path);
            Begin(transfer, false);
            return transfer.Id;
        }

        public static void getProgress(uint downloadId, ref long bytesDone, ref int error, ref bool finished)
        {
            Transfer transfer;
            lock (sync)
            {
                transfers.TryGetValue(downloadId, out transfer);
            }
            if (transfer == null)
            {
                error = ErrUnknown;
                return;
            }
            bytesDone = Interlocked.Read(ref transfer.Done);
            error = transfer.Error;
            finished = transfer.Finished;
        }

        public static int pauseDownload(uint downloadId)
        {
            lock (sync)
            {
                Transfer transfer;
                if (!transfers.TryGetValue(downloadId, out transfer) || transfer.Finished || transfer.Error != 0)
                {
                    return ErrUnknown;
                }
                transfer.Paused = true;
                if (transfer.Request != null)
                {
                    transfer.Request.Abort();
                }
                return 0;
            }
        }

        /// <summary>Goes on with a paused download, asking the server for the rest with a Range request.</summary>
        public static int resumeDownload(uint downloadId)
        {
            Transfer transfer;
            lock (sync)
            {
                transfers.TryGetValue(downloadId, out transfer);
            }
            if (transfer == null || transfer.Error != 0)
            {
                return ErrUnknown;
            }
            // A download that is not paused is running or done: polling goes on as it is.
            if (!transfer.Paused)
            {
                return 0;
            }
            if (transfer.Thread != null)
            {
                transfer.Thread.Join();
            }
            Begin(transfer, true);
            return 0;
        }

        public static void stop(uint downloadId)
        {
            lock (sync)
            {
                Transfer transfer;
                if (transfers.TryGetValue(downloadId, out transfer))
                {
                    transfer.Stopped = true;
                    if (transfer.Request != null)
                    {
                        transfer.Request.Abort();
                    }
                    transfers.Remove(downloadId);
                }
            }
        }

        private static void Begin(Transfer transfer, bool resume)
        {
            transfer.Paused = false;
            transfer.Thread = new Thread(() => Run(transfer, resume));
            transfer.Thread.IsBackground = true;
            transfer.Thread.Start();
        }

        private static void Run(Transfer transfer, bool resume)
        {
            try
            {
                long offset = resume && File.Exists(transfer.Path) ? new FileInfo(transfer.Path).Length : 0;
                HttpWebRequest request = CreateRequest(transfer.Url, null);
                if (!string.IsNullOrEmpty(transfer.Cookies))
                {
                    request.Headers[HttpRequestHeader.Cookie] = transfer.Cookies;
                }
                if (offset > 0)
                {
                    request.AddRange(offset);
                }
                lock (sync)
                {
                    if (transfer.Stopped || transfer.Paused)
                    {
                        return;
                    }
                    transfer.Request = request;
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // A server that ignores the range sends the whole file again.
                    if (response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        offset = 0;
                    }
                    using (Stream input = response.GetResponseStream())
                    using (FileStream output = new FileStream(transfer.Path, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        Interlocked.Exchange(ref transfer.Done, offset);
                        byte[] buffer = new byte[65536];
                        Stopwatch clock = Stopwatch.StartNew();
                        long received = 0;
                        int count;
                        // The speed limit is in KB/s; 0 means none. Under a limit the reads are
                        // small enough to keep to it within a tenth of a second.
                        long limit = GetLongProperty(s_pszConfig_maxDownloadSpeed) * 1024;
                        while ((count = input.Read(buffer, 0, limit > 0 ? (int)Math.Max(1024, Math.Min(buffer.Length, limit / 10)) : buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, count);
                            Interlocked.Add(ref transfer.Done, count);
                            received += count;
                            limit = GetLongProperty(s_pszConfig_maxDownloadSpeed) * 1024;
                            if (limit > 0)
                            {
                                long due = received * 1000 / limit - clock.ElapsedMilliseconds;
                                if (due > 0)
                                {
                                    Thread.Sleep((int)due);
                                }
                            }
                        }
                    }
                }
                if (!transfer.Paused && !transfer.Stopped)
                {
                    transfer.Finished = true;
                }
            }
            catch (WebException ex)
            {
                if (!transfer.Paused && !transfer.Stopped)
                {
                    log.Error("download " + transfer.Id + ": " + ex.Message);
                    transfer.Error = CodeOf(ex);
                }
            }
            catch (Exception ex)
            {
                if (!transfer.Paused && !transfer.Stopped)
                {
                    log.Error("download " + transfer.Id + ": " + ex.Message);
                    transfer.Error = ErrUnknown;
                }
            }
        }

        private static HttpWebRequest CreateRequest(string url, CookieContainer jar)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            lock (sync)
            {
                request.Proxy = proxy;
            }
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.CookieContainer = jar;
            return request;
        }

        /// <summary>
        /// GETs url. The text of a page or list is read and its links collected; of anything else
        /// only the headers are read and the transfer is then dropped.
        /// </summary>
        private static Page Fetch(string url, CookieContainer jar, bool forParsing)
        {
            HttpWebRequest request = CreateRequest(url, jar);
            if (forParsing)
            {
                lock (sync)
                {
                    parseRequest = request;
                }
            }
            Page page = new Page();
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    page.Address = response.ResponseUri;
                    page.ContentType = (response.ContentType ?? "").ToLowerInvariant();
                    page.Length = response.ContentLength;
                    if (!string.IsNullOrEmpty(response.Headers[HttpResponseHeader.LastModified]))
                    {
                        page.UploadDate = response.LastModified.ToString("d.M.yyyy", CultureInfo.InvariantCulture);
                    }
                    string ext = Path.GetExtension(page.Address.AbsolutePath).ToLowerInvariant();
                    page.IsList = ext == ".m3u" || ext == ".m3u8" || page.ContentType.Contains("mpegurl");
                    page.IsHtml = !page.IsList && (page.ContentType.StartsWith("text/html") || page.ContentType.Contains("xhtml"));
                    if (page.IsList || page.IsHtml)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), EncodingOf(page.ContentType)))
                        {
                            page.Text = reader.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                request.Abort();
            }
            if (page.IsHtml)
            {
                ReadLinks(page);
            }
            return page;
        }

        private static Encoding EncodingOf(string contentType)
        {
            int at = contentType.IndexOf("charset=", StringComparison.Ordinal);
            if (at >= 0)
            {
                try
                {
                    return Encoding.GetEncoding(contentType.Substring(at + 8).Trim('"', ' ', ';'));
                }
                catch (ArgumentException)
                {
                }
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// Collects a page's title, its media and the pages it embeds. Each video or audio element
        /// is one media item (its src and sources are formats of it); each link to a media file
        /// not played by such an element is one more.
        /// </summary>
        private static void ReadLinks(Page page)
        {
            Match title = TitleRx.Match(page.Text);
            if (title.Success)
            {
                page.Title = WebUtility.HtmlDecode(title.Groups[1].Value).Trim();
            }
            HashSet<string> seen = new HashSet<string>();
            foreach (Match player in PlayerRx.Matches(page.Text))
            {
                List<string> group = new List<string>();
                AddLink(group, seen, Resolve(page.Address, Attr(player.Groups[2].Value, "src")));
                foreach (Match source in SourceRx.Matches(player.Groups[3].Value))
                {
                    AddLink(group, seen, Resolve(page.Address, Attr(source.Groups[1].Value, "src")));
                }
                if (group.Count > 0)
                {
                    page.Media.Add(group);
                    if (page.Thumbnail == null)
                    {
                        page.Thumbnail = Resolve(page.Address, Attr(player.Groups[2].Value, "poster"));
                    }
                }
            }
            foreach (Match link in LinkRx.Matches(page.Text))
            {
                string href = Resolve(page.Address, Attr(link.Groups[1].Value, "href"));
                if (href != null && IsMediaLink(href) && !seen.Contains(href))
                {
                    List<string> group = new List<string>();
                    AddLink(group, seen, href);
                    page.Media.Add(group);
                }
            }
            foreach (Match embed in EmbedRx.Matches(page.Text))
            {
                string src = Resolve(page.Address, Attr(embed.Groups[1].Value, "src"));
                if (src != null && !page.Embedded.Contains(src))
                {
                    page.Embedded.Add(src);
                }
            }
        }

        private static void AddLink(List<string> group, HashSet<string> seen, string url)
        {
            if (url != null && seen.Add(url))
            {
                group.Add(url);
            }
        }

        private static string Attr(string attributes, string name)
        {
            Match match = Regex.Match(attributes, @"(?<![\w-])" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return null;
            }
            string value = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
            return WebUtility.HtmlDecode(value).Trim();
        }

        private static string Resolve(Uri baseAddress, string link)
        {
            Uri address;
            if (string.IsNullOrEmpty(link) || !Uri.TryCreate(baseAddress, link, out address)
                || (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps))
            {
                return null;
            }
            return address.AbsoluteUri;
        }

        private static bool IsMediaLink(string url)
        {
            WebMediaFormatType format = MediaFormatHelper.GetFormatByExt(Path.GetExtension(new Uri(url).AbsolutePath));
            return format != WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN && format != WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG;
        }

        private static string NormalizeUrl(string url)
        {
            string text = (url ?? "").Trim();
            if (text.IndexOf("://", StringComparison.Ordinal) < 0)
            {
                text = "http://" + text;
            }
            Uri address;
            if (!Uri.TryCreate(text, UriKind.Absolute, out address)
                || (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps) || address.Host.Length == 0)
            {
                return null;
            }
            return address.AbsoluteUri;
        }

        /// <summary>The addJob_raw type of a URL; a page is read to count its media.</summary>
        private static int KindOf(string url)
        {
            string ext = Path.GetExtension(new Uri(url).AbsolutePath).ToLowerInvariant();
            if (ext == ".m3u" || ext == ".m3u8")
            {
                return UrlTypePlaylist;
            }
            if (MediaFormatHelper.GetFormatByExt(ext) != WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN)
            {
                return 0;
            }
            try
            {
                Page page = Fetch(url, new CookieContainer(), false);
                if (page.IsList || page.Media.Count > 1)
                {
                    return UrlTypePlaylist;
                }
                if (page.IsHtml && page.Media.Count == 0 && page.Embedded.Count > 0)
                {
                    return UrlTypeEmbeddedLinks;
                }
            }
            catch (Exception ex)
            {
                // Detection reads the URL again and reports the error.
                log.Debug("addJob " + url + ": " + ex.Message);
            }
            return 0;
        }

        private static WebMediaFormatType FormatOf(Page media, Probe probe)
        {
            WebMediaFormatType format = MediaFormatHelper.GetFormatByExt(Path.GetExtension(media.Address.AbsolutePath));
            if (format == WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN)
            {
                string type = media.ContentType;
                if (type.StartsWith("video/mp4") || type.StartsWith("video/quicktime"))
                    format = WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4;
                else if (type.StartsWith("video/webm") || type.StartsWith("video/x-matroska"))
                    format = WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM;
                else if (type.StartsWith("video/x-flv"))
                    format = WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV;
                else if (type.StartsWith("video/3gpp"))
                    format = WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP;
                else if (type.StartsWith("image/jpeg"))
                    format = WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG;
                else if (type.StartsWith("audio/"))
                    format = WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
            }
            // A container that holds sound only is an audio stream.
            if (probe.HasAudio && !probe.HasVideo && format != WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG)
            {
                format = WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
            }
            return format;
        }

        /// <summary>Runs ffprobe on the URL for frame size and duration; nothing is known when it fails.</summary>
        private static Probe RunProbe(string url)
        {
            Probe probe = new Probe();
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("ffprobe",
                    "-v error -rw_timeout 20000000 -show_entries stream=codec_type,width,height:format=duration -of json \"" + url.Replace("\"", "%22") + "\"");
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.CreateNoWindow = true;
                using (Process process = Process.Start(start))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    JObject result = JObject.Parse(output);
                    foreach (JToken stream in (result["streams"] as JArray) ?? new JArray())
                    {
                        string type = (string)stream["codec_type"];
                        if (type == "video" && !probe.HasVideo)
                        {
                            probe.HasVideo = true;
                            probe.Width = (uint?)stream["width"] ?? 0;
                            probe.Height = (uint?)stream["height"] ?? 0;
                        }
                        else if (type == "audio")
                        {
                            probe.HasAudio = true;
                        }
                    }
                    double duration;
                    JToken format = result["format"];
                    if (format != null && double.TryParse((string)format["duration"], NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
                    {
                        probe.Duration = duration;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warning("ffprobe " + url + ": " + ex.Message);
            }
            return probe;
        }

        private static string NameOf(Uri address)
        {
            string name = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(address.AbsolutePath));
            return name.Length > 0 ? name : address.Host;
        }

        private static int CodeOf(WebException ex)
        {
            HttpWebResponse response = ex.Response as HttpWebResponse;
            if (response != null)
            {
                return (int)response.StatusCode;
            }
            switch (ex.Status)
            {
                case WebExceptionStatus.Timeout: return ErrTimeout;
                case WebExceptionStatus.NameResolutionFailure: return ErrNameNotResolved;
                case WebExceptionStatus.RequestCanceled: return ErrCancelled;
                default: return ErrCannotConnect;
            }
        }

        /// <summary>Writes the error text between the markers VideoDownloadHelper.DetectItem strips off, and returns the code.</summary>
        private static int Fail(StringBuilder buf, uint cap, int code, string message)
        {
            log.Error("detection failed (" + code + "): " + message);
            Put(buf, global::StringTable.StringTable.GetString(66920) + "\"" + message + "\"" + global::StringTable.StringTable.GetString(67136), cap);
            return code;
        }

        /// <summary>Replaces the buffer's text, cut like a native buffer of cap characters with its terminator.</summary>
        private static void Put(StringBuilder buf, string text, uint cap)
        {
            buf.Length = 0;
            buf.Append(cap > 0 && text.Length >= cap ? text.Substring(0, (int)cap - 1) : text);
        }
    }
}
