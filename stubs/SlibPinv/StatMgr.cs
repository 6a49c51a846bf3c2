// Stand-in for the native usage-statistics manager of AlnoZa.SlibPinv: it counts the program's reports in memory and writes them to the log; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace AlnoZa.SlibPinv
{
    /// <summary>
    /// Every report method goes through Count, which throws StatMgrException with custom error 1
    /// until initialize has been called, then raises that event's counter under a lock and writes
    /// the details to the debug log. Overloads that share an event name add to the same counter.
    /// flushStatistics logs each counter and clears them all under the same lock.
    /// </summary>
    public class StatMgrException : Exception
    {
        public int SystemError;
        public int CustomError;

        public StatMgrException(int systemError, int customError, string message)
            : base(message)
        {
            SystemError = systemError;
            CustomError = customError;
        }
    }

    /// <summary>Collects usage statistics: one counter per event name, emptied by flushStatistics.</summary>
    public class StatMgr
    {
        private static readonly ILogWriter log = Logger.GetLogger("StatMgr");

        private readonly Dictionary<string, long> counters = new Dictionary<string, long>();
        private bool initialized;

        public bool isInitialized()
        {
            return initialized;
        }

        public void initialize()
        {
            initialized = true;
        }

        public void onAdsShowError(string error)
        {
            Count("AdsShowError", error);
        }

        public void onSignatureError(string url, string signature, string data)
        {
            Count("SignatureError", url + " " + signature + " " + data);
        }

        public void onMediaItemRequiresAuthAdded()
        {
            Count("MediaItemRequiresAuthAdded", "");
        }

        public void onMediaItemAdded(int urlType)
        {
            Count("MediaItemAdded", "url type " + urlType);
        }

        public void onMediaItemAdded(int urlType, long value)
        {
            Count("MediaItemAdded", "url type " + urlType + ", " + value);
        }

        public void onMediaItemAdded(int urlType, string downloaderVersion)
        {
            Count("MediaItemAdded", "url type " + urlType + ", " + downloaderVersion);
        }

        public void onMediaItemDownloaded(int urlType)
        {
            Count("MediaItemDownloaded", "url type " + urlType);
        }

        public void onMediaItemDownloaded(bool withError)
        {
            Count("MediaItemDownloaded", "with error " + withError);
        }

        public void onMediaItemDownloaded(int urlType, long downloadedBytes)
        {
            Count("MediaItemDownloaded", "url type " + urlType + ", " + downloadedBytes + " bytes");
        }

        public void onMediaItemDownloaded(int urlType, string downloaderVersion)
        {
            Count("MediaItemDownloaded", "url type " + urlType + ", " + downloaderVersion);
        }

        public void onMediaItemDownloaded(int urlType, long downloadedBytes, string downloaderVersion)
        {
            Count("MediaItemDownloaded", "url type " + urlType + ", " + downloadedBytes + " bytes, " + downloaderVersion);
        }

        public void onDownloadMediaItemFailed(int errorCode)
        {
            Count("DownloadMediaItemFailed", "error " + errorCode);
        }

        public void onDownloadMediaItemFailed(int errorCode, string url)
        {
            Count("DownloadMediaItemFailed", "error " + errorCode + ", " + url);
        }

        public void onConvertMediaItemFailed(int errorCode)
        {
            Count("ConvertMediaItemFailed", "error " + errorCode);
        }

        /// <summary>Writes the collected counters to the log and starts counting afresh.</summary>
        public void flushStatistics()
        {
            lock (counters)
            {
                foreach (KeyValuePair<string, long> counter in counters)
                {
                    log.Info(counter.Key + ": " + counter.Value);
                }
                counters.Clear();
            }
        }

        private void Count(string name, string details)
        {
            if (!initialized)
            {
                throw new StatMgrException(0, 1, "StatMgr is not initialized");
            }
            lock (counters)
            {
                long n;
                counters.TryGetValue(name, out n);
                counters[name] = n + 1;
            }
            log.Debug(name + ": " + details);
        }
    }
}
