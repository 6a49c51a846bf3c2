/*
 * Runs DVD authoring on a background worker through the CDvdCreatorWrapper native API and reports
 * progress and the result to a progress window. The constructor creates the wrapper and registers
 * the progress and status callbacks. StartCreation stores the file list, preset and the caller's
 * UI culture, then starts bgw, whose DoWork waits briefly for the progress window and runs
 * CreateDvd. Errors thrown by wr_start or reported through the status callback go through
 * HandleError, which marks the run failed. When the worker completes, OnComplete calls ShowResult,
 * which either hides the window or shows the result and may then launch an external burner program
 * depending on Stage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.DVSDVDCreator;
using AlnoZa.YTConverterAppExt;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;

namespace DvdAuthoring
{
    partial class DvdCreationWorker : WorkerBase
    {
        #region Public Members
        /// <summary>
        /// Backs WorkingDirectory: it is the output folder, the parent of the temporary folder and
        /// the folder handed to the burner program.
        /// </summary>
        string m_strDVDFolder;
        /// <summary>
        /// Backs Stage; ShowResult and StartBurner compare it with 1 and 2 to decide between hiding
        /// the window, launching the burner and which arguments to pass.
        /// </summary>
        int CloseFormMode;
        bool m_bStartConversionSuccessful;
        bool closeAfter;
        bool m_bSilentMode;

        /// <summary>
        /// A null log throws ArgumentNullException before any wrapper call is made. The callback
        /// delegates are kept in fields so they stay referenced for as long as the worker exists.
        /// </summary>
        public DvdCreationWorker(ILogWriter log)
        {
            InitializeWorker(this);
            if (log == null)
                throw new ArgumentNullException(ResourceStrings.StringLookup.GetString(606));

            Log = log;
            bgw.WorkerSupportsCancellation = true;
            // OnComplete runs after bgw_DoWork returns, so the result fields set by CreateDvd or
            // HandleError are final by then.
            Complete += OnComplete;

            CDvdCreatorWrapper.wr_create();
            m_statusCallback = new OnStatusCallback(OnStatus);
            m_progressCallback = new OnProgressCallback(OnProgress);
            CDvdCreatorWrapper.wr_setProgressDelegate(m_progressCallback);
            CDvdCreatorWrapper.wr_setStatusDelegate(m_statusCallback);
        }

        public string WorkingDirectory
        {
            get { return m_strDVDFolder; }
            set { m_strDVDFolder = value; }
        }

        public int Stage
        {
            get { return CloseFormMode; }
            set { CloseFormMode = value; }
        }

        public bool CloseAfter
        {
            get { return closeAfter; }
            set { closeAfter = value; }
        }

        public bool SilentMode
        {
            get { return m_bSilentMode; }
            set { m_bSilentMode = value; }
        }

        /// <summary>
        /// Always returns 0 because the work runs asynchronously. The UI culture captured here is
        /// applied on the worker thread, so resource strings there match the caller's language.
        /// </summary>
        public int StartCreation(IList<string> filesToCreateDVD, Preset preset)
        {
            m_Preset = preset;
            m_filesToCreateDVD = filesToCreateDVD;
            m_culture = Thread.CurrentThread.CurrentUICulture;
            bgw.RunWorkerAsync();
            return 0;
        }

        /// <summary>
        /// The cancelled flag is set first so OnProgress stops updating and CreateDvd and
        /// ShowResult skip their success paths; wr_cancel asks the native run to stop, while
        /// CancelAsync only raises the worker's request flag.
        /// </summary>
        public override void Cancel()
        {
            if (Log.IsDebugEnabled)
                Log.Debug(ResourceStrings.StringLookup.GetString(714));

            cancelled = true;
            CDvdCreatorWrapper.wr_cancel();
            bgw.CancelAsync();
            iprogress.HideAndClear();
        }

        #endregion

        #region Private Members

        IList<string> m_filesToCreateDVD;
        Preset m_Preset;
        CultureInfo m_culture;
        string m_strResultMessage;
        OnStatusCallback m_statusCallback;
        OnProgressCallback m_progressCallback;
        /// <summary>
        /// Set by HandleError from either path and checked after wr_start, so an error reported
        /// through OnStatus is not overwritten with success.
        /// </summary>
        bool m_bErrorReported;

        protected override void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = m_culture;
            DvdCreationWorker worker = sender as DvdCreationWorker;

            // Polls up to 100 times at 20 ms, about 2 seconds, for the progress window to become
            // Ready, then continues whether or not it did.
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(20);
                if (worker.iprogress == null || worker.iprogress.Ready)
                    break;
            }

            if (worker.iprogress != null)
            {
                worker.iprogress.SetProgress(1);
                worker.iprogress.SetTotalProgress(1);
            }

            CreateDvd();
        }

        private void OnComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            ShowResult(m_bStartConversionSuccessful, m_strResultMessage);
        }

        private void CreateDvd()
        {
            iprogress.AddProcessString(new ProcessingString(WorkingDirectory, iprogress.GetColor(ProgressColorKind.Info)), false);
            iprogress.AddProcessString(new ProcessingString(CommonData.DVDVideoCreation, iprogress.GetColor(ProgressColorKind.Info), true), false);

            m_bErrorReported = false;
            // The temporary folder is a subfolder of WorkingDirectory named by a resource string.
            string tempDirectory = Path.Combine(WorkingDirectory, ResourceStrings.StringLookup.GetString(652));

            TDVSAudioStreamOptions audioOptions = default(TDVSAudioStreamOptions);
            audioOptions.nFormatType = m_Preset.AudioFormat;
            audioOptions.nBitRate = m_Preset.AudioBitrate;
            audioOptions.nSampleRate = m_Preset.AudioSampleRate;
            audioOptions.nChannels = m_Preset.AudioChannels;

            TDVSVideoStreamOptions videoOptions = default(TDVSVideoStreamOptions);
            // Container and codec types are fixed here; only size, frame rate and bitrate come
            // from the preset.
            videoOptions.nContainerType = 8;
            videoOptions.nVideoCodecType = 70;
            videoOptions.nHeight = m_Preset.VideoHeight;
            videoOptions.dFrameRate = m_Preset.VideoFrameRate;
            videoOptions.nBitRate = m_Preset.VideoBitrate;
            videoOptions.nWidth = m_Preset.VideoWidth;

            // wr_setPal(true) is passed only when the frame rate is exactly 25; any other value,
            // for example 29.97, passes false.
            if (videoOptions.dFrameRate != 25d)
                CDvdCreatorWrapper.wr_setPal(false);
            else
                CDvdCreatorWrapper.wr_setPal(true);

            // Each file becomes a movie whose id wr_movieAdd fills in by reference, and that id
            // attaches the same video and audio options to it.
            foreach (string file in m_filesToCreateDVD)
            {
                int movieId = 0;
                int videoStreamId = -1;
                int audioStreamId = -1;
                CDvdCreatorWrapper.wr_movieAdd(file, ref movieId);
                CDvdCreatorWrapper.wr_addOutputVideoFormat(movieId, videoStreamId, videoOptions);
                CDvdCreatorWrapper.wr_addOutputAudioFormat(movieId, audioStreamId, audioOptions);
            }

            try
            {
                // If creating or setting the temporary folder fails, WorkingDirectory itself is
                // used, which the finally block then leaves in place.
                Directory.CreateDirectory(tempDirectory);
                CDvdCreatorWrapper.wr_setTmpDirectory(tempDirectory);
            }
            catch (Exception)
            {
                tempDirectory = WorkingDirectory;
                CDvdCreatorWrapper.wr_setTmpDirectory(tempDirectory);
            }

            CDvdCreatorWrapper.wr_setOutputDirectory(WorkingDirectory);

            try
            {
                try
                {
                    CDvdCreatorWrapper.wr_start();
                }
                catch (Exception ex)
                {
                    // Returning here still runs the finally block, so the temporary folder is
                    // removed, but the success fields stay unset.
                    HandleError(ex);
                    return;
                }
            }
            finally
            {
                try
                {
                    // The temporary folder is removed whether the run succeeded, failed or was
                    // cancelled. If creating it failed, tempDirectory now points at
                    // WorkingDirectory, and the output folder is kept. Delete
                    // errors are ignored.
                    if (tempDirectory != WorkingDirectory)
                        Directory.Delete(tempDirectory, true);
                }
                catch (Exception)
                {
                }
            }

            // A cancel or an error reported through OnStatus during wr_start leaves
            // m_bStartConversionSuccessful false.
            if (cancelled || m_bErrorReported)
                return;

            m_bStartConversionSuccessful = true;
            m_strResultMessage = CommonData.ConversionCompleteSuccessful;
        }

        /// <summary>
        /// Removes the last two progress lines, which are the two added at the start of CreateDvd
        /// if nothing else was added since, and re-adds WorkingDirectory as a plain line. The log
        /// message is a resource prefix followed by the exception text.
        /// </summary>
        private void HandleError(Exception ex)
        {
            iprogress.RemoveLastProcessString();
            iprogress.RemoveLastProcessString();
            iprogress.AddProcessString(WorkingDirectory);

            m_bErrorReported = true;
            m_bStartConversionSuccessful = false;
            m_strResultMessage = CommonData.ConversionError;

            if (Log.IsErrorEnabled)
                Log.Error(ResourceStrings.StringLookup.GetString(688) + ex.Message);
        }

        /// <summary>
        /// Success with CloseAfter set and Stage 2 only hides the window. Otherwise CloseAfter is
        /// reset, a cancelled run shows nothing, and the result is shown as finished before
        /// StartBurner is tried.
        /// </summary>
        private void ShowResult(bool success, string message)
        {
            if (success && CloseAfter && Stage == 2)
            {
                iprogress.HideAndClear();
                return;
            }

            CloseAfter = false;

            if (cancelled)
                return;

            if (SilentMode)
                Functions.PlayFinishSound(success ? Functions.FinishSound.Success : Functions.FinishSound.Error);

            (iprogress as FormProgress).AddProcessString(message,
                success ? FormProgress.CommonIcons.Success : FormProgress.CommonIcons.Error,
                iprogress.GetColor(success ? ProgressColorKind.Success : ProgressColorKind.Error));
            iprogress.DisplayMode = ProgressDisplayMode.Finished;

            StartBurner();
        }

        private void StartBurner()
        {
            // The burner is started only after a successful run and only for a Stage below 2.
            if (!m_bStartConversionSuccessful)
                return;
            if (Stage >= 2)
                return;

            string burnerPath = null;
            // The burner path is read from the application paths key under LocalMachine; a read
            // failure is logged and nothing is launched.
            try
            {
                Regedit regedit = new Regedit(Programs.APP_PATHS_REG_KEY, Regedit.HKEY.LocalMachine, false);
                burnerPath = (string)regedit.GetValue(Programs.ID.FreeDiscBurner.ToString(), "");
            }
            catch (Exception)
            {
                if (Log.IsErrorEnabled)
                    Log.Error(ResourceStrings.StringLookup.GetString(756));
                return;
            }

            // A null or empty path fails File.Exists, so no process is started.
            if (!File.Exists(burnerPath))
                return;

            // Leading and trailing backslashes are removed, so "C:\Out\" becomes "C:\Out".
            string folder = WorkingDirectory.Trim(new char[] { '\\' });
            string arguments = string.Format(ResourceStrings.StringLookup.GetString(842), folder, ResourceStrings.StringLookup.GetString(864));
            // For Stage 1 the argument string is wrapped again in a second format with an extra
            // resource value.
            if (Stage == 1)
                arguments = string.Format(ResourceStrings.StringLookup.GetString(882), arguments, ResourceStrings.StringLookup.GetString(900));

            Process process = new Process();
            process.StartInfo.FileName = burnerPath;
            process.StartInfo.Arguments = arguments;
            // The process is not waited for; the progress window is hidden as soon as it starts.
            process.Start();

            iprogress.HideAndClear();
        }

        private int OnProgress(double progress)
        {
            // The value is multiplied by 100 before SetProgress, so 0.42 becomes 42.
            progress *= 100d;
            if (!cancelled)
                iprogress.SetProgress(progress);

            // DoEvents processes pending window messages even when cancelled, and the callback
            // always returns 0.
            Application.DoEvents();
            return 0;
        }

        private int OnStatus(int status, int code)
        {
            // Only status 6 is treated as an error, with the code appended to the message; every
            // other status is ignored.
            if (status == 6)
                HandleError(new Exception(ResourceStrings.StringLookup.GetString(922) + code));
            return 0;
        }

        #endregion
    }
}
