using System;
using System.IO;
using System.Net;
using System.Threading;

namespace AlnoZa.Utils
{
    public enum UpdateCheckResult
    {
        UpdateIsNotAvailable = 0,
        VersionIsUpToDate = UpdateIsNotAvailable,
        UpdateIsAvailable,
        NoConnection
    }

    public delegate void UpdateCheckCompleteHandler(UpdateCheckResult result, string sNewVersion);

    /// <summary>
    /// Asks the update directory (DvsUrls.UpdateDirectoryUrl) for the program's latest version.
    /// The answer's first line is the version, the rest is what is new in it. No answer is
    /// reported as NoConnection with LastErrorCode set.
    /// </summary>
    public class UpdateChecker
    {
        private readonly ILogWriter log;
        private readonly string appId;
        private readonly Version currentVersion;

        public UpdateCheckResult Result;
        public string sWhatsNew = "";
        public int LastErrorCode;

        /// <summary>Raised when a check ends, on the thread that started the check.</summary>
        public event UpdateCheckCompleteHandler Completed;

        public UpdateChecker(ILogWriter log, string appId, Version currentVersion)
        {
            this.log = log;
            this.appId = appId;
            this.currentVersion = currentVersion;
        }

        private string VersionUrl
        {
            get { return DvsUrls.UpdateDirectoryUrl + appId.ToLowerInvariant() + "/version.txt"; }
        }

        /// <summary>
        /// Checks for a newer version. With bNotifyAlways false only an available update is
        /// reported; with bAsync the check runs on a worker thread.
        /// </summary>
        public void checkForUpdate(bool bNotifyAlways, bool bAsync)
        {
            if (!bAsync)
            {
                Check(bNotifyAlways, null);
                return;
            }
            SynchronizationContext context = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(delegate { Check(bNotifyAlways, context); });
        }

        private void Check(bool bNotifyAlways, SynchronizationContext context)
        {
            string newVersion = "";
            try
            {
                string reply;
                using (WebClient client = new WebClient())
                {
                    reply = client.DownloadString(VersionUrl);
                }
                using (StringReader reader = new StringReader(reply))
                {
                    newVersion = reader.ReadLine().Trim();
                    sWhatsNew = reader.ReadToEnd().Trim();
                }
                Result = new Version(newVersion) > currentVersion ? UpdateCheckResult.UpdateIsAvailable : UpdateCheckResult.UpdateIsNotAvailable;
                LastErrorCode = 0;
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                LastErrorCode = response != null ? (int)response.StatusCode : (int)e.Status;
                Result = UpdateCheckResult.NoConnection;
                log.Error("Update check failed: " + e.Message);
            }
            catch (Exception e)
            {
                LastErrorCode = -1;
                Result = UpdateCheckResult.NoConnection;
                log.Error("Update check failed: " + e.Message);
            }
            log.Debug("Update check: " + Result + " " + newVersion);

            if (Completed == null || (!bNotifyAlways && Result != UpdateCheckResult.UpdateIsAvailable))
            {
                return;
            }
            UpdateCheckResult result = Result;
            if (context != null)
            {
                context.Post(delegate { Completed(result, newVersion); }, null);
            }
            else
            {
                Completed(result, newVersion);
            }
        }
    }
}
