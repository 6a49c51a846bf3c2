/*
 * Downloads a program's installer asynchronously with WebClient into the temp folder. It reports
 * through three delegate fields: progress, completion, or an error code. Start creates the client
 * and Stop cancels it; every outcome ends in OnCompleted, which releases the client and deletes
 * the file unless the download succeeded. IsRunning stays true from Start until OnCompleted runs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Downloads the program's installer from DvsUrls.DownloadUrlForApps into the temp folder,
    /// reporting progress in percent, completion, or an error code.
    /// </summary>
    public class DownloadInstallHelper
    {
        public delegate void OnProgressEventHandler(double percent);
        public delegate void OnCompletedEventHandler();
        public delegate void OnErrorEventHandler(int error);

        /// <summary>
        /// Public fields the caller assigns before Start; each is checked for null before it is
        /// invoked.
        /// </summary>
        public OnProgressEventHandler progressEventHandler;
        public OnCompletedEventHandler completedEventHandler;
        public OnErrorEventHandler errorEventHandler;

        private readonly ILogWriter log;
        private readonly Programs.ID programId;
        private WebClient client;

        public DownloadInstallHelper(ILogWriter log, Programs.ID programId)
        {
            this.log = log;
            this.programId = programId;
        }

        public bool IsRunning
        {
            get { return client != null; }
        }

        /// <summary>Where the installer is saved.</summary>
        public string OutputFilename
        {
            get { return Path.Combine(Path.GetTempPath(), programId + "Setup.exe"); }
        }

        public void Start()
        {
            // For programId FreeStudio the URL ends in FreeStudio/FreeStudioSetup.exe and the file
            // is <temp>\FreeStudioSetup.exe.
            string url = DvsUrls.DownloadUrlForApps + programId + "/" + programId + "Setup.exe";
            log.Debug("Downloading installer " + url + " to " + OutputFilename);
            client = new WebClient();
            client.DownloadProgressChanged += OnProgressChanged;
            client.DownloadFileCompleted += OnCompleted;
            client.DownloadFileAsync(new Uri(url), OutputFilename);
        }

        public void Stop()
        {
            if (client != null)
            {
                // Cancelling does not stop the download at once: OnCompleted later runs with
                // Cancelled set, deletes the partial file and calls no handler.
                client.CancelAsync();
            }
        }

        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (progressEventHandler != null)
            {
                // ProgressPercentage is an integer from 0 to 100, passed on as a double.
                progressEventHandler(e.ProgressPercentage);
            }
        }

        private void OnCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Clearing client here makes IsRunning false.
            client.Dispose();
            client = null;

            if (e.Cancelled)
            {
                File.Delete(OutputFilename);
                return;
            }
            if (e.Error != null)
            {
                WebException we = e.Error as WebException;
                HttpWebResponse response = we != null ? we.Response as HttpWebResponse : null;
                // The code is the HTTP status when the server answered (e.g. 404), otherwise the
                // WebException status as an integer, or -1 for any other exception.
                int error = response != null ? (int)response.StatusCode : we != null ? (int)we.Status : -1;
                log.Error("Installer download failed: " + e.Error.Message);
                File.Delete(OutputFilename);
                if (errorEventHandler != null)
                {
                    errorEventHandler(error);
                }
                return;
            }
            // Only a download with neither cancellation nor error reaches the completion handler.
            if (completedEventHandler != null)
            {
                completedEventHandler();
            }
        }
    }
}
