// Replaces the RTMP download plug-in (RtmpDownloadDotNet and the third-party plug-in it drives),
// which is not installed here: the manager initialises, reports the plug-in missing and fails
// every download it is asked to start.
using System.Collections.Generic;

namespace RtmpDownloadDotNet
{
    public class RtmpDownloadMgr
    {
        public delegate void DownloadProgressEventHandler(ulong downloadId, long size, float progress, float speed, float timeLeft);
        public delegate void DownloadStartedEventHandler(ulong downloadId);
        public delegate void DownloadFailedEventHandler(ulong downloadId, int code, int error);
        public delegate void DownloadCompleteEventHandler(ulong downloadId);
        public delegate void DownloadOptionsChangedEventHandler(ulong downloadId, int changed);

        /// <summary>The code a download fails with: the plug-in is missing (VssErrCodes.AdobePluginMissed).</summary>
        private const int PluginMissing = 4002;

        public DownloadProgressEventHandler DownloadProgressEvent;
        public DownloadStartedEventHandler DownloadStartedEvent;
        public DownloadFailedEventHandler DownloadFailedEvent;
        public DownloadCompleteEventHandler DownloadCompleteEvent;
        public DownloadOptionsChangedEventHandler DownloadOptionsChangedEvent;

        private bool initialized;
        private ulong lastId;
        private readonly Dictionary<ulong, string> outputs = new Dictionary<ulong, string>();

        public void initialize(string dir)
        {
            initialized = true;
        }

        public bool isInitialized()
        {
            return initialized;
        }

        public bool is3rdPluginInstalled()
        {
            return false;
        }

        /// <summary>Without the plug-in nothing can be fetched: the download fails at once.</summary>
        public long startDownload(string kind, string pageUrl, string title, string outFile, string formatId)
        {
            ulong id = ++lastId;
            outputs[id] = outFile;
            if (DownloadFailedEvent != null)
            {
                DownloadFailedEvent(id, PluginMissing, PluginMissing);
            }
            outputs.Remove(id);
            return (long)id;
        }

        public bool existsDownload(ulong downloadId)
        {
            return outputs.ContainsKey(downloadId);
        }

        public string getDownloadOutput(ulong downloadId)
        {
            string output;
            return outputs.TryGetValue(downloadId, out output) ? output : null;
        }

        public void stopDownload(ulong downloadId)
        {
            outputs.Remove(downloadId);
        }

        public void stopDownloadAll()
        {
            outputs.Clear();
        }

        public void uninitialize()
        {
            outputs.Clear();
            initialized = false;
        }
    }
}
