/*
 * Runs a queue of download items on one worker thread. Each item's media info is detected through
 * the dlhpr engine, then the selected stream is downloaded. A video-only stream gets a second
 * audio download and a merge, and an audio stream may get a conversion; results go out through the
 * public delegate fields. AddTask queues an entry and calls Start, which creates the ProcessQueue
 * thread; that thread dequeues entries, walks a playlist's sub items, and hands each to
 * ProcessItem, which chains DetectItem, DownloadItem, DownloadVideo, TrackProgress and the audio
 * steps. These steps pass results through the shared state field and the item's DliItemInfo, and
 * they check the stopped flag, which Stop sets together with the events the worker may be blocked
 * on. RemoveTask and PauseItem start short helper threads that wait for the worker to end and then
 * restart it for whatever is left in the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace FreeAllDownload
{
    /// <summary>
    /// One instance owns one queue and at most one live worker thread. Its media-info buffer,
    /// job-info buffer and the detection and RTMP events are static, so every instance shares them.
    /// </summary>
    public class VideoDownloadHelper
    {
        /// <summary>
        /// A queue entry: the item to process plus the mode that decides whether it is only
        /// detected, downloaded, resumed or retried for failed entries.
        /// </summary>
        private class QueuedItem
        {
            /// <summary>
            /// Stored as object, so readers cast it back to DliItem. FindQueuedItem and RemoveTask
            /// match entries by reference on this field.
            /// </summary>
            public object Item;
            public Mode DownloadMode;

            public QueuedItem(AlnoZa.Utils.DliItem item, Mode mode)
            {
                Item = item;
                DownloadMode = mode;
            }
        }

        /// <summary>
        /// Detect and ReDetect make IsDetectMode true, which stops ProcessItem after detection.
        /// Resume skips detection and continues the download ids already stored in the item info.
        /// ReDownloadOnlyFailed also lets unchecked sub items in the Failed state through.
        /// </summary>
        public enum Mode
        {
            Detect = 0,
            Download = 1,
            ReDownloadOnlyFailed = 2,
            ReDetect = 3,
            Resume = 4,
        }

        /// <summary>
        /// A single field shared by all phases and overwritten as an item advances. DetectItem sets
        /// DetectionSucceeded or DetectionFailed. TrackProgress then moves DetectionSucceeded to
        /// DownloadVideoSuccessful or DownloadVideoFailed, and DownloadVideoSuccessful to
        /// DownloadAudioSucceeded or DownloadAudioFailed.
        /// </summary>
        public enum State
        {
            Initialization = 0,
            DetectionFailed = 1,
            DetectionSucceeded = 2,
            DownloadVideoFailed = 3,
            DownloadVideoSuccessful = 4,
            DownloadAudioFailed = 5,
            DownloadAudioSucceeded = 6,
            ConversionFailed = 7,
            ConversionSucceeded = 8,
        }

        /// <summary>
        /// The speed passed here is computed by CalcSpeedWorker as size units divided by 1024 per
        /// second.
        /// </summary>
        public delegate void OnCalcDownloadSpeedEventHandler(ulong taskID, ulong childID, double dSpeed);
        public delegate void OnCompletedEventHandler(ulong taskID, ulong childID);
        public delegate void OnDetectCompletedEventHandler(ulong taskID, ulong childID, object data);
        public delegate void OnErrorEventHandler(ulong taskID, ulong childID, int error);
        public delegate void OnFullCompleteEventHandler();
        public delegate void OnPlaylistCompletedEventHandler(ulong taskID);
        /// <summary>
        /// progressData is a DownloadProgressData for RTMP downloads. For engine downloads,
        /// TrackProgress passes a boxed double percentage.
        /// </summary>
        public delegate void OnProgressEventHandler(ulong taskID, ulong childID, object progressData);

        /// <summary>
        /// Capacities handed to the engine together with the static buffers, so the engine writes
        /// no more than these many characters into them.
        /// </summary>
        private const int MediaInfoBufferSize = 16000;
        private const int JobInfoBufferSize = 4000;
        private AlnoZa.Utils.PropsProvider propsProvider;
        private string extension;
        private Thread workerThread;
        /// <summary>
        /// Set by the worker just before it returns on an empty queue. Start then creates a new
        /// thread even though the old one still reports IsAlive.
        /// </summary>
        private bool workerLeaving;
        /// <summary>
        /// Checked by every loop and step so it quits early and stays quiet. Only Start clears it
        /// again.
        /// </summary>
        private bool stopped;
        /// <summary>
        /// Passed to every event. For a playlist entry, currentTaskId is the playlist's id and
        /// currentChildId the entry's id; AddJob replaces one of them with a newly registered job
        /// id.
        /// </summary>
        private ulong currentChildId;
        private ulong currentTaskId;
        /// <summary>
        /// The entry taken from the queue. It stays set while ProcessQueue works on it and becomes
        /// null when the queue drains normally or RemoveAllTasks runs.
        /// </summary>
        private QueuedItem currentItem;
        /// <summary>
        /// The playlist entry in progress, or null for a single item. Stop and
        /// OnRtmpDownloadOptionsChanged prefer it over currentItem.
        /// </summary>
        private AlnoZa.Utils.DliItem currentSubItem;
        private AlnoZa.Utils.ILogWriter log;
        /// <summary>
        /// The timer may set this to null to release memory; GetMediaInfoBuffer allocates it again
        /// on demand.
        /// </summary>
        private static StringBuilder mediaInfoBuffer;
        private static StringBuilder jobInfoBuffer;
        /// <summary>
        /// Set per item by DownloadItem when the selected stream is video only. ResumeDownload
        /// reads the value left by the last DownloadItem call.
        /// </summary>
        private bool needsAudioStream;
        private bool finished;
        /// <summary>
        /// Per-instance event that DetectItem waits on alongside detectionDoneEvent, so Stop can
        /// end that wait.
        /// </summary>
        private ManualResetEvent stopEvent;
        /// <summary>
        /// Static and initially signaled. A detection claims it by resetting it and releases it by
        /// setting it, so detections in all instances take turns.
        /// </summary>
        private static ManualResetEvent detectionDoneEvent;
        /// <summary>
        /// Static. DownloadVideo blocks on it during an RTMP download until a completion callback
        /// or Stop sets it.
        /// </summary>
        private static ManualResetEvent rtmpDownloadDoneEvent;
        private List<QueuedItem> queue;
        /// <summary>
        /// queueLock guards the queue, dlhprLock serializes most engine calls, and startLock
        /// serializes thread creation in Start. AddTask and RemoveTask call Start and Stop while
        /// holding queueLock.
        /// </summary>
        private object queueLock;
        private object dlhprLock;
        /// <summary>
        /// A one-shot timer, armed for 30000 ms after each detection and disarmed while one runs,
        /// that frees the media-info buffer.
        /// </summary>
        private Timer bufferReleaseTimer;
        private RtmpDownloadDotNet.RtmpDownloadMgr rtmpDownloader;
        public State state;
        private object startLock;
        /// <summary>
        /// The progress value at the previous speed sample, reset whenever a speed worker starts.
        /// </summary>
        private float lastProgress;
        private int speedIntervalMs;
        public OnErrorEventHandler errorEventHandler;
        public OnProgressEventHandler progressEventHandler;
        public OnCalcDownloadSpeedEventHandler calcDownloadSpeedEventHandler;
        public OnCompletedEventHandler downloadCompletedEventHandler;
        public OnDetectCompletedEventHandler detectCompletedEventHandler;
        public OnPlaylistCompletedEventHandler playlistDownloadCompletedEventHandler;
        public OnPlaylistCompletedEventHandler playlistDetectCompletedEventHandler;
        public OnFullCompleteEventHandler fullCompleteEventHandler;

        /// <summary>
        /// The helper starts idle: finished is true, nothing is queued, and no thread runs until
        /// the first AddTask.
        /// </summary>
        public VideoDownloadHelper(
            AlnoZa.Utils.PropsProvider provider,
            string sExtention,
            AlnoZa.Utils.ILogWriter log
            )
        {
            finished = true;
            stopEvent = new ManualResetEvent(false);
            queue = new List<QueuedItem>();
            queueLock = new object();
            dlhprLock = new object();
            startLock = new object();
            speedIntervalMs = 1000;
            propsProvider = provider;
            extension = sExtention;
            stopped = false;
            this.log = log;
            state = State.Initialization;
            // Both periods are Timeout.Infinite, so the timer does not fire until DetectItem arms
            // it with Change.
            bufferReleaseTimer = new Timer(new TimerCallback(OnReleaseBufferTimer), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// detectionDoneEvent starts signaled so the first detection in any instance can proceed.
        /// The RTMP event starts unsignaled so a download wait blocks.
        /// </summary>
        static VideoDownloadHelper()
        {
            mediaInfoBuffer = new StringBuilder(MediaInfoBufferSize);
            jobInfoBuffer = new StringBuilder(JobInfoBufferSize);
            detectionDoneEvent = new ManualResetEvent(true);
            rtmpDownloadDoneEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// A position of -1 or less appends. Otherwise the entry is inserted there, and a position
        /// above the current count makes List.Insert throw ArgumentOutOfRangeException. The same
        /// item may be queued more than once.
        /// </summary>
        public void AddTask(AlnoZa.Utils.DliItem data, Mode mode, int position = -1)
        {
            lock (queueLock)
            {
                if (position >= 0)
                {
                    queue.Insert(position, new QueuedItem(data, mode));
                }
                else
                {
                    queue.Add(new QueuedItem(data, mode));
                }
                // Start returns false while a worker is running; that worker's loop then picks up
                // the new entry.
                Start();
            }
        }

        /// <summary>
        /// Runs on its own thread after a top-level RemoveTask. When the removal stopped the
        /// worker, it polls every 100 ms until that thread has ended, then restarts for the
        /// remaining entries or marks the helper finished.
        /// </summary>
        private void RemoveTaskWorker(object e)
        {
            log.Debug(StringTable.StringTable.GetString(65162));
            var item = e as AlnoZa.Utils.DliItem;
            if (item != null)
            {
                if (stopped && workerThread != null)
                {
                    while (workerThread.IsAlive)
                    {
                        Thread.Sleep(100);
                    }
                }

                if (queue.Count > 0)
                    Start();
                else
                    finished = true;
            }
            log.Debug(StringTable.StringTable.GetString(65282));
        }

        /// <summary>
        /// Returns the first entry whose item is the same reference, or null. The lock is
        /// re-entrant, so callers that already hold queueLock can call this.
        /// </summary>
        private QueuedItem FindQueuedItem(AlnoZa.Utils.DliItem e)
        {
            lock (queueLock)
            {
                foreach (QueuedItem queued in queue)
                {
                    if (queued.Item == e)
                        return queued;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes each sub item of a playlist with bRemoveChildItem set, so no extra restart
        /// thread starts per child.
        /// </summary>
        private void RemoveSubItems(AlnoZa.Utils.DliItem e)
        {
            if (!e.IsMultiItem)
                return;

            var info = e.UserData as AlnoZa.Utils.DliItemInfo;
            if (info.SubItems == null)
                return;

            foreach (AlnoZa.Utils.DliItem it in info.SubItems)
            {
                RemoveTask(it, true);
            }
        }

        /// <summary>
        /// For the item being processed, Stop is called and its engine job removed first. Then its
        /// queue entry is dropped; a playlist with no entry of its own has its sub items removed
        /// instead. A top-level call finally starts RemoveTaskWorker to restart or finish the
        /// worker.
        /// </summary>
        public void RemoveTask(AlnoZa.Utils.DliItem it, bool bRemoveChildItem = false)
        {
            lock (queueLock)
            {
                if (currentItem != null && currentItem.Item == it)
                {
                    Stop();
                    lock (dlhprLock)
                    {
                        // The engine job is keyed by the Id that AddJob stored in the item's info.
                        AlnoZa.Utils.dlhpr.dlhpr_removeJob((it.UserData as AlnoZa.Utils.DliItemInfo).Id);
                    }
                }

                QueuedItem queued = FindQueuedItem(it);
                if (queued != null && queue.Contains(queued))
                {
                    queue.Remove(queued);
                }
                else if (it.IsMultiItem)
                {
                    RemoveSubItems(it);
                }
            }

            if (!bRemoveChildItem)
            {
                Thread thread = new Thread(new ParameterizedThreadStart(RemoveTaskWorker));
                thread.Start(it);
            }
        }

        /// <summary>
        /// Stops the current item, stops every RTMP download, and removes the engine job of each
        /// queued item that has an Id above zero. It then empties the queue without waiting for the
        /// worker thread to end.
        /// </summary>
        public void RemoveAllTasks()
        {
            lock (queueLock)
            {
                Stop();
                if (rtmpDownloader != null)
                {
                    rtmpDownloader.stopDownloadAll();
                }

                foreach (QueuedItem queued in queue)
                {
                    var item = (AlnoZa.Utils.DliItem)queued.Item;
                    var info = item.UserData as AlnoZa.Utils.DliItemInfo;
                    if (info.Id > 0)
                    {
                        lock (dlhprLock)
                        {
                            AlnoZa.Utils.dlhpr.dlhpr_removeJob(info.Id);
                        }
                    }
                }

                currentItem = null;
                queue.Clear();
            }
            finished = true;
        }

        /// <summary>
        /// True before the first start, after the worker drains the queue, and after RemoveAllTasks
        /// or a removal that leaves the queue empty.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return finished;
            }
        }

        public bool Start()
        {
            lock (startLock)
            {
                // Only one worker thread runs per helper; when one is alive, new queue entries are
                // picked up by its loop, unless it has found the queue empty and is leaving.
                if (workerThread != null && workerThread.IsAlive && !workerLeaving)
                    return false;

                // A fresh worker must not inherit a previous Stop, so the flag and the event are
                // cleared before the thread starts.
                workerLeaving = false;
                stopped = false;
                stopEvent.Reset();
                workerThread = new Thread(new ThreadStart(ProcessQueue));
                workerThread.Start();
                return true;
            }
        }

        /// <summary>
        /// Stops work, shuts down and forgets the RTMP manager so a later GetRtmpDownloader creates
        /// a new one, and aborts a worker that is still alive. It always returns true.
        /// </summary>
        public bool Close()
        {
            Stop();

            if (rtmpDownloader != null)
            {
                rtmpDownloader.uninitialize();
                rtmpDownloader = null;
                log.Debug(StringTable.StringTable.GetString(65404));
            }

            if (workerThread != null && workerThread.IsAlive)
            {
                workerThread.Abort();
            }
            return true;
        }

        /// <summary>
        /// Stops the engine video and audio downloads and any RTMP download of the current item,
        /// then sets stopped and both events. That wakes a worker blocked in DetectItem's WaitAny
        /// or in an RTMP wait.
        /// </summary>
        public bool Stop()
        {
            if (currentItem != null)
            {
                // During a playlist the entry in progress owns the download ids; otherwise the
                // top-level item does.
                AlnoZa.Utils.DliItem e = currentSubItem != null ? currentSubItem : currentItem.Item as AlnoZa.Utils.DliItem;

                lock (dlhprLock)
                {
                    if ((e.UserData as AlnoZa.Utils.DliItemInfo).DownloadVideoId > 0)
                    {
                        AlnoZa.Utils.dlhpr.stop((e.UserData as AlnoZa.Utils.DliItemInfo).DownloadVideoId);
                    }

                    if ((e.UserData as AlnoZa.Utils.DliItemInfo).DownloadAudioId > 0)
                    {
                        AlnoZa.Utils.dlhpr.stop((e.UserData as AlnoZa.Utils.DliItemInfo).DownloadAudioId);
                    }

                    try
                    {
                        if (rtmpDownloader != null)
                        {
                            // The RTMP id is stored in DownloadVideoId, so it is looked up through
                            // that field. Exceptions from the RTMP manager are ignored here.
                            if (rtmpDownloader.existsDownload((ulong)(e.UserData as AlnoZa.Utils.DliItemInfo).DownloadVideoId))
                            {
                                rtmpDownloader.stopDownload((ulong)(e.UserData as AlnoZa.Utils.DliItemInfo).DownloadVideoId);
                            }
                        }
                    }
                    catch { }
                }
            }

            stopped = true;
            stopEvent.Set();
            rtmpDownloadDoneEvent.Set();
            log.Debug(StringTable.StringTable.GetString(65454) + stopped);
            return true;
        }

        /// <summary>
        /// Stops the worker, waits for it to end, drops the paused item from the queue and restarts
        /// for any remaining items. Waiting on queueLock afterwards avoids racing the worker's
        /// dequeue. A paused playlist entry's playlist, already taken from the queue, is queued
        /// again first, so that it goes on with its other entries.
        /// </summary>
        private void PauseWorker(object e)
        {
            // Runs on its own thread after a successful PauseItem.
            log.Debug(StringTable.StringTable.GetString(65534));
            var item = e as AlnoZa.Utils.DliItem;
            if (item != null)
            {
                // Captured before the wait, so that a paused playlist entry can re-queue its
                // playlist afterwards.
                QueuedItem playlist = currentSubItem == item ? currentItem : null;
                // Sets the flag and event directly rather than calling Stop. Stop would stop the
                // engine downloads that PauseItem has just paused.
                stopped = true;
                stopEvent.Set();

                // Polls every 100 ms until the worker thread has returned.
                while (workerThread.IsAlive)
                {
                    Thread.Sleep(100);
                }

                lock (queueLock)
                {
                    QueuedItem queued = FindQueuedItem(item);
                    if (queued != null && queue.Contains(queued))
                    {
                        queue.Remove(queued);
                    }

                    if (playlist != null)
                    {
                        // The playlist goes to the front. On the next pass ProcessItem skips its
                        // Completed entries and the Paused one, since the mode is not Resume.
                        queue.Insert(0, playlist);
                    }

                    if (queue.Count > 0)
                    {
                        // Start clears stopped, which this method set, before the new worker runs.
                        Start();
                    }
                }
            }
            log.Debug(StringTable.StringTable.GetString(65644));
        }

        /// <summary>
        /// Pauses the audio download when one exists, otherwise the video download. With neither id
        /// set the result is -1 and nothing is paused. Only a result of 0 starts PauseWorker; any
        /// other code is logged and returned to the caller.
        /// </summary>
        public int PauseItem(AlnoZa.Utils.DliItem it)
        {
            int result = 0;
            uint downloadId = (it.UserData as AlnoZa.Utils.DliItemInfo).DownloadAudioId > 0
                ? (it.UserData as AlnoZa.Utils.DliItemInfo).DownloadAudioId
                : ((it.UserData as AlnoZa.Utils.DliItemInfo).DownloadVideoId > 0 ? (it.UserData as AlnoZa.Utils.DliItemInfo).DownloadVideoId : 0u);

            if (downloadId > 0)
                result = AlnoZa.Utils.dlhpr.pauseDownload(downloadId);
            else
                result = -1;

            if (result == 0)
            {
                Thread thread = new Thread(new ParameterizedThreadStart(PauseWorker));
                thread.Start(it);
            }
            else
            {
                log.Debug(StringTable.StringTable.GetString(65756) + downloadId + StringTable.StringTable.GetString(65814) + result);
            }
            return result;
        }

        /// <summary>
        /// Queues the item at the front in Resume mode, so it is the next entry the worker takes,
        /// and always returns 0. ProcessItem then calls ResumeDownload, which uses the stored
        /// download ids without detecting again.
        /// </summary>
        public int ResumeItem(AlnoZa.Utils.DliItem it)
        {
            int e = 0;
            AddTask(it, Mode.Resume, 0);
            return e;
        }

        /// <summary>
        /// Recreates the buffer when the timer released it. The same buffer is kept while it lives,
        /// so the one DetectItem locks is the one the engine fills and the timer waits for.
        /// </summary>
        private StringBuilder GetMediaInfoBuffer()
        {
            if (mediaInfoBuffer == null)
            {
                mediaInfoBuffer = new StringBuilder(MediaInfoBufferSize);
            }
            return mediaInfoBuffer;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer fires. A local copy is taken so a buffer
        /// that is already released ends the call.
        /// </summary>
        private void OnReleaseBufferTimer(object e)
        {
            StringBuilder buffer = mediaInfoBuffer;
            if (buffer == null)
                return;

            // Locking the buffer object makes the release wait while DetectItem holds the same
            // buffer.
            lock (buffer)
            {
                mediaInfoBuffer.Length = 0;
                // Shrinking the capacity and dropping the reference lets the large buffer be
                // collected; GC.Collect forces that at once.
                mediaInfoBuffer.Capacity = 1;
                mediaInfoBuffer = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Creates the RTMP manager on first use and caches it. A failed initialize is only logged
        /// and the manager is still cached, so DownloadVideo checks isInitialized before each use.
        /// </summary>
        private RtmpDownloadDotNet.RtmpDownloadMgr GetRtmpDownloader()
        {
            if (rtmpDownloader != null)
                return rtmpDownloader;

            rtmpDownloader = new RtmpDownloadDotNet.RtmpDownloadMgr();
            log.Debug(StringTable.StringTable.GetString(65838));

            rtmpDownloader.DownloadProgressEvent = new RtmpDownloadDotNet.RtmpDownloadMgr.DownloadProgressEventHandler(OnRtmpDownloadProgress);
            rtmpDownloader.DownloadStartedEvent = new RtmpDownloadDotNet.RtmpDownloadMgr.DownloadStartedEventHandler(OnRtmpDownloadStarted);
            rtmpDownloader.DownloadFailedEvent = new RtmpDownloadDotNet.RtmpDownloadMgr.DownloadFailedEventHandler(OnRtmpDownloadFailed);
            rtmpDownloader.DownloadCompleteEvent = new RtmpDownloadDotNet.RtmpDownloadMgr.DownloadCompleteEventHandler(OnRtmpDownloadComplete);
            rtmpDownloader.DownloadOptionsChangedEvent = new RtmpDownloadDotNet.RtmpDownloadMgr.DownloadOptionsChangedEventHandler(OnRtmpDownloadOptionsChanged);

            // The folder passed to initialize is the install directory combined with the program's
            // human name for the configured AppId.
            string tValue = Path.Combine(AlnoZa.Utils.FileUtils.InstallDir, AlnoZa.Utils.Programs.GetHumanName((AlnoZa.Utils.Programs.ID)propsProvider.getInt(AlnoZa.AppFxApi.Defs.PN.AppId.ToString())));

            try
            {
                rtmpDownloader.initialize(tValue);
                log.Debug(StringTable.StringTable.GetString(65888) + tValue);
            }
            catch (Exception ex)
            {
                log.Error(StringTable.StringTable.GetString(65936) + ex.ToString());
            }

            return rtmpDownloader;
        }

        /// <summary>
        /// downloadId and size are not used; the progress is attributed to the current task and
        /// child ids.
        /// </summary>
        private void OnRtmpDownloadProgress(ulong downloadId, long size, float progress, float speed, float timeLeft)
        {
            if (!stopped && progressEventHandler != null)
            {
                progressEventHandler(currentTaskId, currentChildId, new DownloadProgressData(progress, timeLeft, speed));
            }
        }

        private void OnRtmpDownloadStarted(ulong downloadId)
        {
        }

        /// <summary>
        /// Records success and releases the wait in DownloadVideo.
        /// </summary>
        private void OnRtmpDownloadComplete(ulong downloadId)
        {
            state = State.DownloadVideoSuccessful;
            rtmpDownloadDoneEvent.Set();
        }

        /// <summary>
        /// DetectItem leaves state at DetectionSucceeded before each download, so this guard only
        /// drops a second failure report for the same download.
        /// </summary>
        private void OnRtmpDownloadFailed(ulong downloadId, int code, int error)
        {
            if (state == State.DownloadVideoFailed)
                return;

            log.Debug(StringTable.StringTable.GetString(65984) + code + StringTable.StringTable.GetString(66032) + error);

            if (!stopped && errorEventHandler != null)
            {
                errorEventHandler(currentTaskId, currentChildId, error);
            }

            state = State.DownloadVideoFailed;
            rtmpDownloadDoneEvent.Set();
        }

        /// <summary>
        /// When the RTMP manager reports a change (non-zero), its current output path replaces the
        /// item's output file name. ConvertAudio and DownloadAudioAndMerge later work on that name.
        /// An empty path keeps the old name.
        /// </summary>
        private void OnRtmpDownloadOptionsChanged(ulong downloadId, int changed)
        {
            if (changed == 0)
                return;

            // A playlist's current entry owns the output name, otherwise the top-level item does.
            AlnoZa.Utils.DliItem item = ((AlnoZa.Utils.DliItem)currentItem.Item).IsMultiItem
                ? currentSubItem
                : (AlnoZa.Utils.DliItem)currentItem.Item;

            string output = GetRtmpDownloader().getDownloadOutput(downloadId);

            if (!string.IsNullOrEmpty(output))
            {
                (item.UserData as AlnoZa.Utils.DliItemInfo).OutputFileNameAfterDownloading = output;
            }
        }

        /// <summary>
        /// Takes the head of the queue under the lock, or null when the queue is empty, which ends
        /// ProcessQueue's loop.
        /// </summary>
        private QueuedItem DequeueNext()
        {
            QueuedItem next = null;
            lock (queueLock)
            {
                if (queue.Count > 0)
                {
                    next = queue[0];
                    queue.Remove(next);
                }
            }
            return next;
        }

        /// <summary>
        /// Registers the item's URL with the engine and returns the engine's code. On failure the
        /// error is logged and the item info is left unchanged.
        /// </summary>
        private int AddJob(AlnoZa.Utils.DliItem e)
        {
            var info = e.UserData as AlnoZa.Utils.DliItemInfo;
            int urlType = 0;
            uint jobFlags = 0;

            if (log != null)
            {
                log.Debug(StringTable.StringTable.GetString(66038) + e.Url);
            }

            uint jobId = 0;
            // The static job-info buffer is cleared before the engine writes into it.
            jobInfoBuffer.Length = 0;

            int result;
            lock (dlhprLock)
            {
                result = AlnoZa.Utils.dlhpr.addJob_raw(e.Url, jobInfoBuffer, (uint)JobInfoBufferSize, ref urlType, ref jobFlags, ref jobId);
            }

            if (result != 0)
            {
                log.Error(StringTable.StringTable.GetString(66064) + result);
                return result;
            }

            info.UrlType = urlType;
            info.Id = jobId;

            // Later events carry the new job id: as the child id for a playlist entry, otherwise
            // as the task id.
            if (info.BelongsToPlaylist)
                currentChildId = jobId;
            else
                currentTaskId = jobId;

            return result;
        }

        /// <summary>
        /// The worker thread's body. It dequeues entries until the queue is empty or stopped is
        /// set, processes a single item or each selected playlist entry, raises the playlist and
        /// final completion events, and removes temporary files after each item in download modes.
        /// </summary>
        private void ProcessQueue()
        {
            log.Debug(StringTable.StringTable.GetString(66170));
            finished = false;

            // Count is read here without the lock; DequeueNext checks it again under the lock.
            while (queue.Count > 0)
            {
                if (stopped)
                {
                    log.Debug(StringTable.StringTable.GetString(66254));
                    break;
                }

                currentItem = DequeueNext();
                if (currentItem == null)
                    break;

                var currentData = (AlnoZa.Utils.DliItem)currentItem.Item;
                var info = currentData.UserData as AlnoZa.Utils.DliItemInfo;

                // Example: a playlist entry queued alone for resume, with ParentId 5 and Id 9,
                // reports its events as task 5, child 9.
                currentTaskId = info.ParentId > 0 ? info.ParentId : info.Id;
                currentChildId = info.Id;
                // Cleared so that Stop targets the top-level item until a playlist entry starts.
                currentSubItem = null;

                if (!currentData.IsMultiItem)
                {
                    ProcessItem(currentData);

                    // A playlist entry resumed on its own may be the last one its playlist waited for.
                    if (info.ParentId > 0 && !stopped && !IsDetectMode() && playlistDownloadCompletedEventHandler != null)
                    {
                        playlistDownloadCompletedEventHandler(currentTaskId);
                    }
                }
                else
                {
                    // The entries themselves come from SubItems; CheckedSubItems only has to be
                    // non-null for the playlist to run.
                    if (info != null && info.CheckedSubItems != null)
                    {
                        if (!IsDetectMode())
                        {
                            info.StartDownloadTime = DateTime.Now;
                        }

                        // A copy is iterated, so a change to SubItems during the loop cannot break
                        // the enumeration.
                        var items = new List<AlnoZa.Utils.DliItem>();
                        items.AddRange(info.SubItems);

                        foreach (AlnoZa.Utils.DliItem subItem in items)
                        {
                            // Returning here skips the playlist events, the temporary-file cleanup
                            // and the final bookkeeping, and leaves finished and currentItem as
                            // they are.
                            if (stopped)
                            {
                                log.Debug(StringTable.StringTable.GetString(66314));
                                return;
                            }

                            // An entry runs if it is checked, or if it failed and the mode is
                            // ReDownloadOnlyFailed. An unchecked failed entry therefore runs only
                            // in that mode, and an unchecked completed one never does.
                            if (!subItem.Checked
                                && !(subItem.State == AlnoZa.Utils.DliItem.ItemState.Failed && currentItem.DownloadMode == Mode.ReDownloadOnlyFailed))
                            {
                                continue;
                            }

                            var subInfo = subItem.UserData as AlnoZa.Utils.DliItemInfo;
                            // An entry not yet registered keeps the previous child id until AddJob
                            // stores its new job id in currentChildId.
                            if (subInfo.Id > 0)
                            {
                                currentChildId = subInfo.Id;
                            }

                            // Lets Stop and the RTMP option callback address this entry rather
                            // than the playlist.
                            currentSubItem = subItem;
                            ProcessItem(subItem);
                        }
                    }

                    // The playlist events fire after the loop even when some entries failed; only
                    // a stop suppresses them. The mode picks the download or the detect variant.
                    if (!stopped && !IsDetectMode() && playlistDownloadCompletedEventHandler != null)
                    {
                        playlistDownloadCompletedEventHandler(currentTaskId);
                    }

                    if (!stopped && IsDetectMode() && playlistDetectCompletedEventHandler != null)
                    {
                        playlistDetectCompletedEventHandler(currentTaskId);
                    }
                }

                // Only download modes remove temporary files from the item's output folder; a
                // non-zero result from DeleteTemporaryFiles is only logged.
                if (!IsDetectMode())
                {
                    log.Debug(StringTable.StringTable.GetString(66402) + info.OutputFolder);
                    if (DownloadHelpers.DownloadUtilities.DeleteTemporaryFiles(info.OutputFolder, true) != 0)
                    {
                        log.Debug(StringTable.StringTable.GetString(66478));
                    }
                }
            }

            // Set before the final event. RemoveAllTasks and RemoveTaskWorker also write this
            // flag.
            finished = true;

            // currentItem is still the last processed entry here, so IsDetectMode reflects its
            // mode; the reset follows.
            if (!stopped && !IsDetectMode() && fullCompleteEventHandler != null)
            {
                fullCompleteEventHandler();
            }

            currentItem = null;
            log.Debug(StringTable.StringTable.GetString(66538));

            // An item queued while the end of the queue was being reported found this worker still
            // alive, so Start began no other one: it is taken up here. An item queued after this
            // check finds the worker leaving, and Start begins another one.
            lock (queueLock)
            {
                // When stopped, workerLeaving stays false, so Start refuses while this thread is
                // alive; PauseWorker and RemoveTaskWorker wait for it to end before calling Start.
                if (stopped || queue.Count == 0)
                {
                    workerLeaving = !stopped;
                    return;
                }
            }
            // Each refill of the queue during the final events adds one more nested call on this
            // thread.
            ProcessQueue();
        }

        /// <summary>
        /// False when no entry is current.
        /// </summary>
        private bool IsDetectMode()
        {
            return currentItem != null && (currentItem.DownloadMode == Mode.Detect || currentItem.DownloadMode == Mode.ReDetect);
        }

        private void ProcessItem(AlnoZa.Utils.DliItem e)
        {
            // Items already completed are skipped, which is what makes the re-download-failed mode
            // repeat only unfinished work; a paused item waits for its resume.
            if (e.State == AlnoZa.Utils.DliItem.ItemState.Completed || stopped
                || (e.State == AlnoZa.Utils.DliItem.ItemState.Paused && currentItem.DownloadMode != Mode.Resume))
                return;

            // Resume mode goes straight to ResumeDownload. Other modes detect first and download
            // only when detection succeeded and the mode is not a detect mode.
            log.Debug(StringTable.StringTable.GetString(66624));

            if (currentItem.DownloadMode == Mode.Resume)
            {
                ResumeDownload(e);
                return;
            }

            // When it runs to a result, DetectItem leaves state at DetectionSucceeded or
            // DetectionFailed; ProcessItem branches on that state.
            DetectItem(e);

            if (!IsDetectMode() && state == State.DetectionSucceeded)
            {
                DownloadItem(e);
                return;
            }

            if (state != State.DetectionSucceeded)
            {
                log.Debug(StringTable.StringTable.GetString(66658) + e.Url);
            }
        }

        /// <summary>
        /// The error event is skipped after a stop, but the state becomes DetectionFailed either
        /// way.
        /// </summary>
        private void ReportDetectionError(int error)
        {
            if (errorEventHandler != null && !stopped)
            {
                errorEventHandler(currentTaskId, currentChildId, error);
            }
            state = State.DetectionFailed;
        }

        /// <summary>
        /// Waits for its turn at detection and fills the item info from the engine's media info:
        /// streams, cookies, subtitles, upload date and output name. It then raises the detect
        /// event with a new item carrying title, duration, user and thumbnail URL. Items that need
        /// no detection are marked successful directly.
        /// </summary>
        private void DetectItem(AlnoZa.Utils.DliItem e)
        {
            WaitHandle[] handles = new WaitHandle[2];
            handles[0] = stopEvent;
            handles[1] = detectionDoneEvent;

            // Index 0 means Stop signaled first; the method then returns without claiming the
            // shared detection event.
            int signaled = WaitHandle.WaitAny(handles);
            if (signaled == 0)
                return;

            // Claims the shared event so detections in other instances wait. Each early return
            // below sets it again.
            detectionDoneEvent.Reset();
            log.Debug(StringTable.StringTable.GetString(66752));

            var info = e.UserData as AlnoZa.Utils.DliItemInfo;

            // Holding the buffer's lock keeps the release timer from clearing it while the engine
            // writes and this method reads it.
            lock (GetMediaInfoBuffer())
            {
                // Detection runs in ReDetect mode, for a playlist entry with no job yet, and for a
                // registered single item whose streams are not ready. Example: a single item with
                // Id 7 and ItemsReadyToDownload true skips straight to DetectionSucceeded and
                // downloads with its existing stream list.
                if (currentItem.DownloadMode == Mode.ReDetect
                    || ((info.Id == 0 && info.BelongsToPlaylist) || (info.Id != 0 && !info.BelongsToPlaylist && !info.ItemsReadyToDownload)))
                {
                    int result;

                    if (currentItem.DownloadMode == Mode.ReDetect)
                    {
                        // ReDetect always sends -10, the same value the FullDetection setting
                        // selects below.
                        int detectionLevel = -10;
                        AlnoZa.Utils.dlhpr.setProperty(StringTable.StringTable.GetString(66782), detectionLevel.ToString());
                    }
                    else
                    {
                        // FullDetection true gives -10. Otherwise AudioOnlyOptimizedDetection true
                        // gives -2, and both false give -3.
                        int detectionLevel = propsProvider.getBool(Main.PropertyNames.FullDetection.ToString())
                            ? -10
                            : propsProvider.getBool(Main.PropertyNames.AudioOnlyOptimizedDetection.ToString()) ? -2 : -3;
                        AlnoZa.Utils.dlhpr.setProperty(StringTable.StringTable.GetString(66830), detectionLevel.ToString());
                    }

                    // A new job is registered when the item has none or a re-detection was asked
                    // for; a failure reports the engine's code as the error.
                    if ((info != null && info.Id == 0) || currentItem.DownloadMode == Mode.ReDetect)
                    {
                        result = AddJob(e);
                        if (result != 0)
                        {
                            log.Error(StringTable.StringTable.GetString(66878) + result);
                            ReportDetectionError(result);
                            detectionDoneEvent.Set();
                            return;
                        }
                    }

                    // The release timer is disarmed while the engine fills the buffer.
                    bufferReleaseTimer.Change(Timeout.Infinite, Timeout.Infinite);

                    var detected = new AlnoZa.Utils.DliItem(e.Url);
                    string errorMarker = StringTable.StringTable.GetString(66920);

                    try
                    {
                        Main.WriteExtraDebugLogDBG(StringTable.StringTable.GetString(66946), e);
                        lock (dlhprLock)
                        {
                            log.Debug(StringTable.StringTable.GetString(67004) + info.Id + StringTable.StringTable.GetString(67042) + currentItem.DownloadMode);
                            // The engine writes the media info into the shared buffer, up to
                            // MediaInfoBufferSize characters.
                            result = AlnoZa.Utils.dlhpr.getMediaUrlInfo_raw(info.Id, GetMediaInfoBuffer(), (uint)MediaInfoBufferSize);
                        }
                        Main.WriteExtraDebugLogDBG("", e);

                        // The engine's code is mapped to an internal error code, which is stored
                        // even when the call succeeds.
                        info.LastError = VssErrCodes.ComponentErrorToInternalError((uint)result);

                        if (result != 0)
                        {
                            log.Error(StringTable.StringTable.GetString(67068) + result);

                            if (GetMediaInfoBuffer().ToString().Contains(errorMarker))
                            {
                                // TrimStart and TrimEnd with a char array strip any leading or
                                // trailing characters found in the set, not the exact marker text;
                                // the quotes are trimmed afterwards.
                                string errorMessage = GetMediaInfoBuffer().ToString().TrimStart(errorMarker.ToCharArray()).TrimEnd(StringTable.StringTable.GetString(67136).ToCharArray());
                                errorMessage = errorMessage.TrimStart('"').TrimEnd('"');
                                info.LastErrorMessage = AlnoZa.Utils.Functions.Utf8ToUnicode(errorMessage);
                            }

                            // The mapped internal code is reported here, not the raw engine
                            // result.
                            ReportDetectionError((int)info.LastError);
                            detectionDoneEvent.Set();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(StringTable.StringTable.GetString(67144) + ex.ToString());
                        ReportDetectionError(100);
                        detectionDoneEvent.Set();
                        return;
                    }

                    // The subtitle buffer holds 0x5000, that is 20480, characters.
                    uint ccBufferSize = 0x5000u;
                    var ccBuffer = new StringBuilder((int)ccBufferSize);

                    if (propsProvider.getBool(Main.PropertyNames.DownloadSubtitles.ToString()))
                    {
                        // Subtitle URLs are fetched only when the DownloadSubtitles setting is on.
                        // A non-zero result leaves CcUrls unchanged; on success the text is split
                        // on the table's separator characters, with empty parts dropped.
                        int ccResult = AlnoZa.Utils.dlhpr.getCcUrls(info.Id, ccBuffer, ccBufferSize);
                        if (ccResult == 0)
                            info.CcUrls = ccBuffer.ToString().Split(StringTable.StringTable.GetString(67202).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    }

                    // Even after a successful engine call, a buffer that holds the error marker is
                    // reported as error 101.
                    if (GetMediaInfoBuffer().ToString().Contains(errorMarker))
                    {
                        string errorMessage = GetMediaInfoBuffer().ToString().TrimStart(errorMarker.ToCharArray()).TrimEnd(StringTable.StringTable.GetString(67208).ToCharArray());
                        errorMessage = errorMessage.TrimStart('"').TrimEnd('"');
                        info.LastErrorMessage = errorMessage;
                        ReportDetectionError(101);
                        detectionDoneEvent.Set();
                        return;
                    }

                    string mediaInfo = GetMediaInfoBuffer().ToString();
                    // An empty property store that the deserializer fills with the parsed values;
                    // it also collects the stream list in m_vStreams.
                    var properties = new AlnoZa.Utils.PropsProvider((AlnoZa.Utils.IPropsReader)null);
                    var deserializer = new VideoInfoDeserializer(properties);
                    uint parseResult = deserializer.parse(mediaInfo);

                    if (parseResult != 0)
                    {
                        log.Error(StringTable.StringTable.GetString(67216) + parseResult.ToString() + StringTable.StringTable.GetString(67272) + deserializer.getLastError());
                        ReportDetectionError(103);
                        detectionDoneEvent.Set();
                        return;
                    }

                    // The defaults stay in place for any key the media info lacks.
                    int duration = 0;
                    string thumbnailUrl = "";
                    string title = "";
                    string user = "";
                    string cookies = "";
                    string uploadDate = "";
                    bool needsPlugin = false;

                    if (properties.containsKey(StringTable.StringTable.GetString(67280)))
                        duration = properties.get<int>(StringTable.StringTable.GetString(67300), 0);

                    if (properties.containsKey(StringTable.StringTable.GetString(67320)))
                        thumbnailUrl = properties.get<string>(StringTable.StringTable.GetString(67334), "");

                    if (properties.containsKey(StringTable.StringTable.GetString(67348)))
                        title = properties.get<string>(StringTable.StringTable.GetString(67362), "");

                    if (properties.containsKey(StringTable.StringTable.GetString(67376)))
                        cookies = properties.get<string>(StringTable.StringTable.GetString(67394), "");

                    if (properties.containsKey(StringTable.StringTable.GetString(67412)))
                        user = properties.get<string>(StringTable.StringTable.GetString(67424), "");

                    if (properties.containsKey(StringTable.StringTable.GetString(67436)))
                        uploadDate = properties.get<string>(StringTable.StringTable.GetString(67468), "");

                    // The plugin path is needed only when the value is exactly 1.
                    if (properties.containsKey(StringTable.StringTable.GetString(67500)))
                        needsPlugin = properties.get<int>(StringTable.StringTable.GetString(67516), 0) == 1;

                    // A plugin item needs the RTMP manager, which may be created here. An
                    // exception while checking it reports error 1. An inactive product reports
                    // 4001, and a missing plugin reports 4002; when both are true, the activation
                    // error wins.
                    if (needsPlugin)
                    {
                        bool pluginInstalled = false;
                        try
                        {
                            pluginInstalled = GetRtmpDownloader().is3rdPluginInstalled();
                        }
                        catch (Exception ex)
                        {
                            log.Error(StringTable.StringTable.GetString(67532) + ex.ToString());
                            ReportDetectionError(1);
                            detectionDoneEvent.Set();
                            return;
                        }

                        bool activated = propsProvider.getBool(AlnoZa.AppFxApi.Defs.PN.IsActivated.ToString());
                        if (!activated || !pluginInstalled)
                        {
                            string errorText = !activated ? StringTable.StringTable.GetString(67638) : StringTable.StringTable.GetString(67594);
                            log.Error(errorText);
                            ReportDetectionError(!activated ? 4001 : 4002);
                            detectionDoneEvent.Set();
                            return;
                        }
                    }

                    DateTime parsedDate;
                    // A date that parses is stored as a DateTime. Otherwise the string is cleaned
                    // with the table's replacements and kept as text in UploadDateStr.
                    if (DownloadHelpers.DownloadUtilities.TryParseDate(uploadDate, out parsedDate))
                    {
                        info.UploadDate = parsedDate;
                    }
                    else
                    {
                        uploadDate = uploadDate.Replace(StringTable.StringTable.GetString(67754), "");
                        uploadDate = uploadDate.Replace(StringTable.StringTable.GetString(67760), "");
                        uploadDate = uploadDate.Replace(StringTable.StringTable.GetString(67766), StringTable.StringTable.GetString(67772));
                        uploadDate = uploadDate.Replace(StringTable.StringTable.GetString(67778), StringTable.StringTable.GetString(67784));
                        info.UploadDateStr = uploadDate;
                    }

                    // The cookies are passed later to every engine download of this item.
                    info.Cookies = cookies;
                    info.StreamDefs = deserializer.m_vStreams;
                    // StreamDefs is already assigned when an empty list is reported as error 103.
                    if (deserializer.m_vStreams.Count == 0)
                    {
                        log.Error(StringTable.StringTable.GetString(67790));
                        ReportDetectionError(103);
                        detectionDoneEvent.Set();
                        return;
                    }

                    info.FullDownloadMode = true;
                    // Streams are numbered from 1 in list order, and GetStreamDefById later
                    // resolves SelectedItemFileId against these ids. Example: three streams get
                    // ids 1, 2 and 3.
                    uint streamId = 1u;
                    foreach (AlnoZa.Utils.VssHelpers.StreamDef stream in info.StreamDefs)
                    {
                        stream.Id = streamId++;
                    }

                    detected.Title = title;
                    detected.Duration = duration;
                    detected.User = user;
                    detected.ThumbnailUrl = thumbnailUrl;
                    detected.UserData = info;
                    // Marks the streams as ready, so a later pass of a single item that is not
                    // ReDetect skips detection.
                    info.ItemsReadyToDownload = true;

                    if (needsPlugin)
                    {
                        // DownloadVideo checks for this UrlType to send the item through the RTMP
                        // manager.
                        info.UrlType = 70;
                    }

                    try
                    {
                        Main.WriteExtraDebugLogDBG(StringTable.StringTable.GetString(67850), e);
                        log.Debug(StringTable.StringTable.GetString(67900) + info.Id + StringTable.StringTable.GetString(67928) + currentItem.DownloadMode);
                        // The engine job is removed once the info has been read; the Id stays in
                        // the item info. A failure is only logged.
                        AlnoZa.Utils.dlhpr.dlhpr_removeJob(info.Id);
                        Main.WriteExtraDebugLogDBG("", e);
                    }
                    catch (Exception ex)
                    {
                        log.Error(StringTable.StringTable.GetString(67956) + ex.ToString());
                    }

                    // A thumbnail is loaded only when the original item has none.
                    if (!stopped && e.Thumbnail == null)
                    {
                        DownloadHelpers.DownloadUtilities.LoadThumbnail(detected);
                    }

                    // Fills the output folder and file name in the shared info before the detect
                    // event hands the item out.
                    PrepareOutputFileName(detected);

                    if (detectCompletedEventHandler != null && !stopped)
                    {
                        detectCompletedEventHandler(currentTaskId, currentChildId, detected);
                    }
                }

                // Armed on every path that reaches here, including items that needed no detection:
                // the buffer is released 30000 ms later unless another detection disarms the timer
                // first.
                bufferReleaseTimer.Change(30000, Timeout.Infinite);
            }

            state = State.DetectionSucceeded;
            detectionDoneEvent.Set();
            log.Debug(StringTable.StringTable.GetString(68014));
        }

        /// <summary>
        /// Runs beside TrackProgress and samples the item's Progress every speedIntervalMs. It ends
        /// when progress reaches 100, when the item leaves the Downloading state, when a sample
        /// shows no gain, or on a stop.
        /// </summary>
        private void CalcSpeedWorker(object e)
        {
            log.Debug(StringTable.StringTable.GetString(68044));
            var item = e as AlnoZa.Utils.DliItem;
            if (item == null)
            {
                log.Debug(StringTable.StringTable.GetString(68292));
                return;
            }

            // lastProgress is an instance field shared by all speed workers and is reset here.
            lastProgress = 0f;

            while (!stopped)
            {
                if (item.Progress >= 100f)
                {
                    log.Debug(StringTable.StringTable.GetString(68292));
                    return;
                }

                // An item that is still queued or has no progress yet is polled again after 300 ms
                // without reporting.
                if (item.State == AlnoZa.Utils.DliItem.ItemState.Enqueued || item.Progress == 0f)
                {
                    Thread.Sleep(300);
                    continue;
                }

                if (item.State != AlnoZa.Utils.DliItem.ItemState.Downloading)
                {
                    log.Debug(StringTable.StringTable.GetString(68292));
                    return;
                }

                float progress = item.Progress;
                // The amount downloaded since the last sample is the selected format's size times
                // the progress gain in percent divided by 100.
                double downloaded = (float)(item.UserData as AlnoZa.Utils.DliItemInfo).GetSelectedFormat().Size * (progress - lastProgress) / 100f;
                // A sample with no gain ends the worker, so a stalled download stops the speed
                // reports.
                if (downloaded <= 0d)
                    return;

                // Example: a size of 10,240,000 and progress going from 10 to 20 give 1,024,000
                // downloaded; divided by 1024 and by the 1000 ms interval, then times 1000, that
                // is 1000 per second.
                double speed = downloaded / 1024d / speedIntervalMs * 1000d;
                lastProgress = progress;

                if (!stopped && calcDownloadSpeedEventHandler != null)
                {
                    calcDownloadSpeedEventHandler(currentTaskId, currentChildId, speed);
                }

                Thread.Sleep(speedIntervalMs);
            }

            log.Debug(StringTable.StringTable.GetString(68166));
        }

        /// <summary>
        /// Continues a paused engine download, the audio one when it exists, otherwise the video
        /// one. A failed resume is reported with the engine's code.
        /// </summary>
        private void ResumeDownload(AlnoZa.Utils.DliItem e)
        {
            var info = e.UserData as AlnoZa.Utils.DliItemInfo;
            int result = 0;
            uint downloadId = info.DownloadAudioId > 0 ? info.DownloadAudioId : info.DownloadVideoId;

            result = AlnoZa.Utils.dlhpr.resumeDownload(downloadId);
            if (result != 0)
            {
                log.Debug(StringTable.StringTable.GetString(68416) + downloadId + StringTable.StringTable.GetString(68482) + result);
                if (!stopped && errorEventHandler != null)
                {
                    errorEventHandler(currentTaskId, currentChildId, result);
                }
                return;
            }

            info.StartDownloadTime = DateTime.Now;
            log.Debug(StringTable.StringTable.GetString(68506));
            // Other items may have run since the pause, so the phase is taken from the ids again.
            state = info.DownloadAudioId > 0 ? State.DownloadVideoSuccessful : State.DetectionSucceeded;
            // TrackProgress picks the audio id when state is DownloadVideoSuccessful, which
            // matches the id resumed above.
            TrackProgress(e);

            // Only a resumed video download goes on to the audio conversion or the audio download
            // and merge, using the same rules as DownloadItem.
            if (info.DownloadAudioId == 0)
            {
                var stream = AlnoZa.Utils.VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
                bool conversionNeeded = propsProvider.get<bool>(Main.PropertyNames.ConversionNeeded.ToString());

                if (!conversionNeeded
                    && state == State.DownloadVideoSuccessful
                    && stream.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                {
                    result = ConvertAudio(e);
                }

                if (stopped)
                    return;

                if (state == State.DownloadVideoSuccessful && needsAudioStream)
                {
                    result = DownloadAudioAndMerge(e);
                }
            }

            // Completion is reported only when the last step returned 0 and the state is not a
            // failed one.
            if (!stopped && !IsFailedState(state) && downloadCompletedEventHandler != null && result == 0)
            {
                downloadCompletedEventHandler(currentTaskId, currentChildId);
            }
        }

        /// <summary>
        /// Skipped when the selected format is itself a JPEG or there is no thumbnail URL. An
        /// invalid URL throws from the Uri constructor, which is outside the try and reaches
        /// DownloadItem's catch.
        /// </summary>
        private void DownloadThumbnail(AlnoZa.Utils.DliItem e)
        {
            AlnoZa.Utils.VssHelpers.StreamDef format = (e.UserData as AlnoZa.Utils.DliItemInfo).GetSelectedFormat();

            if (format != null && format.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG)
                return;

            if (string.IsNullOrEmpty(e.ThumbnailUrl))
                return;

            var thumbnailUri = new Uri(e.ThumbnailUrl);
            WebClient client = new WebClient();

            // Falls back to the system temp folder. A failure to create the folder is ignored
            // here, and the download below then fails and is logged.
            string folder = (e.UserData as AlnoZa.Utils.DliItemInfo).OutputFolder;
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.GetTempPath();
            }

            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception)
                {
                }
            }

            string artworkPath = AlnoZa.Utils.FileUtils.GetTempFileName(e.Title, folder, StringTable.StringTable.GetString(68574) + e.Title) + StringTable.StringTable.GetString(68598);

            try
            {
                // The path is stored before the download, so a failed download still leaves it set
                // and DownloadVideo does not try again.
                e.YTArtworkPath = artworkPath;
                client.DownloadFile(thumbnailUri, e.YTArtworkPath);
            }
            catch (Exception ex)
            {
                log.Debug(StringTable.StringTable.GetString(68610) + ex.ToString());
            }
        }

        /// <summary>
        /// Downloads the selected stream to the prepared output name and blocks until it ends.
        /// Items marked with UrlType 70 go through the RTMP manager, whose callbacks set the state;
        /// the others go through the engine, with TrackProgress setting the state.
        /// </summary>
        private void DownloadVideo(AlnoZa.Utils.DliItem e)
        {
            log.Debug(StringTable.StringTable.GetString(68662));

            if (string.IsNullOrEmpty(e.YTArtworkPath))
            {
                DownloadThumbnail(e);
            }

            var info = e.UserData as AlnoZa.Utils.DliItemInfo;
            AlnoZa.Utils.VssHelpers.StreamDef stream = AlnoZa.Utils.VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
            string streamUrl = stream.StreamUrl;

            if (info.UrlType == 70)
            {
                // An uninitialized RTMP manager fails the item with error -1 without starting a
                // download.
                if (!GetRtmpDownloader().isInitialized())
                {
                    log.Error(StringTable.StringTable.GetString(68716));
                    state = State.DownloadVideoFailed;
                    if (!stopped && errorEventHandler != null)
                    {
                        errorEventHandler(currentTaskId, currentChildId, -1);
                    }
                }
                else
                {
                    // The event is static and Stop sets it even when no RTMP download waits, so
                    // it is cleared before this download starts.
                    rtmpDownloadDoneEvent.Reset();
                    // The RTMP id is stored as the video download id, so Stop and PauseItem can
                    // find it.
                    info.DownloadVideoId = (uint)GetRtmpDownloader().startDownload(StringTable.StringTable.GetString(68700), e.Url, e.Title, info.OutputFileNameAfterDownloading, stream.FormatId);
                    info.StartDownloadTime = DateTime.Now;
                    // Blocks until OnRtmpDownloadComplete or OnRtmpDownloadFailed sets the event;
                    // Stop also sets it.
                    rtmpDownloadDoneEvent.WaitOne();
                }
            }
            else
            {
                // The output path is passed as bytes from UnicodeToByteArray along with the item's
                // cookies; the returned id drives TrackProgress.
                info.DownloadVideoId = AlnoZa.Utils.dlhpr.download(streamUrl, AlnoZa.Utils.Functions.UnicodeToByteArray(info.OutputFileNameAfterDownloading), info.Cookies);
                info.StartDownloadTime = DateTime.Now;
                log.Debug(StringTable.StringTable.GetString(68784));
                TrackProgress(e);
            }

            log.Debug(StringTable.StringTable.GetString(68852));
        }

        /// <summary>
        /// Downloads the first audio stream to a temporary file, renames the downloaded video to
        /// another temporary name, and merges both into the original output name. It returns the
        /// merge result, or 0 when there is no audio stream or the audio download did not succeed.
        /// </summary>
        private int DownloadAudioAndMerge(AlnoZa.Utils.DliItem e)
        {
            log.Debug(StringTable.StringTable.GetString(68890));
            int result = 0;
            var info = e.UserData as AlnoZa.Utils.DliItemInfo;
            string audioFile = "";

            try
            {
                // A failure to build the temporary name is only logged and leaves the audio path
                // empty.
                audioFile = Path.ChangeExtension(AlnoZa.Utils.FileUtils.GetTempFileName(e.Title, info.OutputFolder, ""), StringTable.StringTable.GetString(68928));
                log.Debug(StringTable.StringTable.GetString(68940) + audioFile);
            }
            catch (Exception ex)
            {
                log.Debug(StringTable.StringTable.GetString(68966) + ex.ToString());
            }

            var audioStreams = info.GetAudioStreams();
            // With no audio stream the method returns 0, and the state stays at
            // DownloadVideoSuccessful, so DownloadItem still reports completion.
            if (audioStreams.Count <= 0)
                return result;

            var audioStream = audioStreams[0];
            string audioUrl = audioStream.StreamUrl;

            info.DownloadAudioId = AlnoZa.Utils.dlhpr.download(audioUrl, AlnoZa.Utils.Functions.UnicodeToByteArray(audioFile), info.Cookies);
            log.Debug(StringTable.StringTable.GetString(69018));
            // Because state is DownloadVideoSuccessful here, TrackProgress runs in its audio phase
            // and ends in DownloadAudioSucceeded or DownloadAudioFailed.
            TrackProgress(e);

            // A failed or stopped audio download returns 0. DownloadItem then withholds completion
            // because the state is failed or the helper is stopped.
            if (state != State.DownloadAudioSucceeded)
                return result;

            // The video is moved out of the way so that the merged file can take the original
            // output name.
            string videoFile = Path.ChangeExtension(AlnoZa.Utils.FileUtils.GetTempFileName(e.Title, info.OutputFolder, ""), StringTable.StringTable.GetString(69070));
            uint retryCount = 0;

            while (true)
            {
                try
                {
                    if (File.Exists(videoFile))
                        File.Delete(videoFile);

                    File.Move(info.OutputFileNameAfterDownloading, videoFile);
                    break;
                }
                catch (IOException ex)
                {
                    if (log != null)
                    {
                        log.Warning(StringTable.StringTable.GetString(69080) + info.OutputFileNameAfterDownloading + StringTable.StringTable.GetString(69172) + ex.Message);
                    }

                    // The move is retried only on IOException, up to 800 times at 300 ms
                    // intervals, which is about 240 seconds. After that the loop gives up and the
                    // merge is attempted anyway.
                    if (++retryCount > 800)
                    {
                        if (log != null)
                        {
                            log.Error(StringTable.StringTable.GetString(69190) + info.OutputFileNameAfterDownloading + StringTable.StringTable.GetString(69282) + ex.Message);
                        }
                        break;
                    }

                    Thread.Sleep(300);
                }
            }

            // Merges the two temporary files into the original output name; a non-zero result is
            // reported as the error code.
            result = AlnoZa.VideoUtils.mmconv.uniteStreams(videoFile, audioFile, info.OutputFileNameAfterDownloading);
            log.Debug(StringTable.StringTable.GetString(69300));

            if (result != 0 && !stopped && errorEventHandler != null)
            {
                errorEventHandler(currentTaskId, currentChildId, result);
            }

            // Both temporary files are removed whatever the merge result; an IOException is only
            // logged.
            try
            {
                if (File.Exists(videoFile))
                    File.Delete(videoFile);

                if (File.Exists(audioFile))
                    File.Delete(audioFile);
            }
            catch (IOException ex)
            {
                if (log != null)
                {
                    log.Error(StringTable.StringTable.GetString(69354) + ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Moves the downloaded audio file to a temporary name and converts it back into the
        /// original output name. A failed move is only logged, and the conversion is still tried.
        /// The converter's result is returned and, when non-zero, reported.
        /// </summary>
        private int ConvertAudio(AlnoZa.Utils.DliItem e)
        {
            log.Debug(StringTable.StringTable.GetString(69408));
            int result = 0;
            var info = e.UserData as AlnoZa.Utils.DliItemInfo;
            string tempFile = "";

            try
            {
                tempFile = Path.ChangeExtension(AlnoZa.Utils.FileUtils.GetTempFileName(e.Title, info.OutputFolder, ""), StringTable.StringTable.GetString(69456));
            }
            catch (Exception ex)
            {
                log.Debug(StringTable.StringTable.GetString(69466) + ex.ToString());
            }

            try
            {
                if (File.Exists(tempFile))
                    File.Delete(tempFile);

                File.Move(info.OutputFileNameAfterDownloading, tempFile);

                if (File.Exists(info.OutputFileNameAfterDownloading))
                    File.Delete(info.OutputFileNameAfterDownloading);
            }
            catch (IOException ex)
            {
                if (log != null)
                {
                    log.Error(StringTable.StringTable.GetString(69518) + ex.Message);
                }
            }

            result = AlnoZa.VideoUtils.mmconv.audioConvRaw(tempFile, info.OutputFileNameAfterDownloading);
            log.Debug(StringTable.StringTable.GetString(69594));

            if (result != 0)
            {
                if (log != null)
                {
                    log.Error(StringTable.StringTable.GetString(69648) + result);
                }

                if (!stopped && errorEventHandler != null)
                {
                    errorEventHandler(currentTaskId, currentChildId, result);
                }
            }

            try
            {
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
            }
            catch (IOException ex)
            {
                if (log != null)
                {
                    log.Error(StringTable.StringTable.GetString(69702) + ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the output path from the naming settings, the output folder and the playlist
        /// index. It returns -1 after reporting completion when SkipDownloading is on and the file
        /// already exists, and otherwise 0 after storing the name in
        /// OutputFileNameAfterDownloading.
        /// </summary>
        private int PrepareOutputFileName(AlnoZa.Utils.DliItem e)
        {
            string fileName = "";
            var info = e.UserData as AlnoZa.Utils.DliItemInfo;
            // -1 is passed when the item is not a playlist entry; a playlist entry takes the
            // playlist's IndexToAddToFileName.
            int index = -1;

            if (info.BelongsToPlaylist && currentItem != null)
            {
                index = (((AlnoZa.Utils.DliItem)currentItem.Item).UserData as AlnoZa.Utils.DliItemInfo).IndexToAddToFileName;
            }

            fileName = DownloadHelpers.DownloadUtilities.BuildOutputFileName(propsProvider, e, extension, index, false);

            if (string.IsNullOrEmpty(info.OutputFolder))
            {
                info.OutputFolder = propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());
            }

            if (!Directory.Exists(info.OutputFolder))
            {
                try
                {
                    Directory.CreateDirectory(info.OutputFolder);
                }
                catch (Exception ex)
                {
                    log.Debug(StringTable.StringTable.GetString(69756) + info.OutputFolder + StringTable.StringTable.GetString(69824) + ex.ToString());
                    // When the folder cannot be created, the configured output folder is used
                    // instead and is not created here.
                    info.OutputFolder = propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());
                }
            }

            fileName = Path.Combine(info.OutputFolder, fileName);

            // Built with the last argument true, this name is only compared with the disk for the
            // skip rule; the new file uses the other name.
            string existingFileName = DownloadHelpers.DownloadUtilities.BuildOutputFileName(propsProvider, e, extension, index, true);
            existingFileName = Path.Combine(info.OutputFolder, existingFileName);

            // Both output names point at the existing file, so consumers treat it as the finished
            // result.
            if (propsProvider.getBool(Main.PropertyNames.SkipDownloading.ToString()) && File.Exists(existingFileName))
            {
                info.OutputFileNameAfterDownloading = existingFileName;
                info.OutputFileNameAfterConversion = existingFileName;

                if (!stopped && downloadCompletedEventHandler != null)
                {
                    downloadCompletedEventHandler(currentTaskId, currentChildId);
                }
                return -1;
            }

            // Without OverrideExistingFiles a clashing name gets an index appended; with it the
            // existing file is overwritten.
            if (!propsProvider.getBool(Main.PropertyNames.OverrideExistingFiles.ToString()) && File.Exists(fileName))
            {
                fileName = AlnoZa.Utils.FileUtils.AppendIndexToFileName(fileName);
            }

            fileName = AlnoZa.Utils.FileUtils.MakeCorrectPathLenght(fileName);
            info.OutputFileNameAfterDownloading = fileName;
            return 0;
        }

        /// <summary>
        /// Applies the connection count (when above zero) and the speed cap to the engine, prepares
        /// the output name, downloads the selected stream, and then converts audio or fetches and
        /// merges the separate audio. Any exception is reported as error -1.
        /// </summary>
        private void DownloadItem(AlnoZa.Utils.DliItem e)
        {
            log.Debug(StringTable.StringTable.GetString(69830));

            try
            {
                int connections = propsProvider.getInt(Main.PropertyNames.NumberOfConnections.ToString());
                if (connections > 0)
                {
                    AlnoZa.Utils.dlhpr.setProperty(AlnoZa.Utils.dlhpr.s_pszConfig_downloadThreadCount, connections.ToString());
                }

                // The speed cap is sent even when it is 0, the default when the setting is absent.
                ulong maxSpeed = (ulong)propsProvider.get<int>(Main.PropertyNames.DownloadMaxSpeed.ToString(), 0);
                AlnoZa.Utils.dlhpr.setProperty(AlnoZa.Utils.dlhpr.s_pszConfig_maxDownloadSpeed, maxSpeed.ToString());

                var info = e.UserData as AlnoZa.Utils.DliItemInfo;
                // An item without streams does nothing and raises no event.
                if (info.StreamDefs != null && info.StreamDefs.Count > 0)
                {
                    AlnoZa.Utils.VssHelpers.StreamDef stream = AlnoZa.Utils.VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
                    // A video-only stream needs the separate audio download and merge after the
                    // video.
                    needsAudioStream = stream.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;

                    int result = PrepareOutputFileName(e);
                    // A non-zero result means the skip rule already reported the existing file as
                    // complete.
                    if (result != 0)
                        return;

                    DownloadVideo(e);

                    if (stopped)
                        return;

                    bool conversionNeeded = propsProvider.get<bool>(Main.PropertyNames.ConversionNeeded.ToString());
                    // Audio conversion and the audio merge exclude each other, since a stream has
                    // one VideoFormat. Only the one whose format matches runs, and only after the
                    // video succeeded.
                    if (!conversionNeeded
                        && state == State.DownloadVideoSuccessful
                        && stream.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                    {
                        result = ConvertAudio(e);
                    }

                    if (state == State.DownloadVideoSuccessful && needsAudioStream)
                    {
                        result = DownloadAudioAndMerge(e);
                    }

                    if (!stopped && !IsFailedState(state) && downloadCompletedEventHandler != null && result == 0)
                    {
                        downloadCompletedEventHandler(currentTaskId, currentChildId);
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Error(StringTable.StringTable.GetString(69866) + ex.ToString());
                }

                if (!stopped && errorEventHandler != null)
                {
                    errorEventHandler(currentTaskId, currentChildId, -1);
                }
            }

            log.Debug(StringTable.StringTable.GetString(69904) + stopped);
        }

        /// <summary>
        /// The failed states; the completion checks withhold their events for any of these.
        /// </summary>
        private bool IsFailedState(State e)
        {
            return e == State.DetectionFailed
                || e == State.DownloadVideoFailed
                || e == State.DownloadAudioFailed
                || e == State.ConversionFailed;
        }

        /// <summary>
        /// Polls the engine every 300 ms for one download, reports percentage progress, and sets
        /// the phase's success or failure state. The video phase runs when state is
        /// DetectionSucceeded, and the audio phase when it is DownloadVideoSuccessful. A paused
        /// item is waited out, and a stop ends the loop.
        /// </summary>
        private void TrackProgress(object e)
        {
            var item = e as AlnoZa.Utils.DliItem;
            var info = item.UserData as AlnoZa.Utils.DliItemInfo;

            bool audioPhase = state == State.DownloadVideoSuccessful;
            bool videoOnly = AlnoZa.Utils.VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId).VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;

            var audioStreams = info.GetAudioStreams();
            long audioSize = 0;
            if (audioStreams != null && audioStreams.Count > 0)
            {
                audioSize = (long)audioStreams[0].Size;
            }

            long videoSize = (long)AlnoZa.Utils.VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId).Size;

            // For a video-only item the bar is split between its phases. Example: audio 10 and
            // video 90 give audioShare 0.1 + 0.4 = 0.5 and videoShare 0.9 - 0.4 = 0.5. Half the
            // video then shows 45/90 × 100 × 0.5 = 25, and half the audio shows 5/10 × 100 × 0.5 +
            // 50 = 75.
            double audioShare = (double)audioSize / (double)(audioSize + videoSize) + 0.4;
            double videoShare = (double)videoSize / (double)(audioSize + videoSize) - 0.4;

            // The id matches the phase, so the same method tracks either the video or the audio
            // download.
            uint downloadId = state == State.DownloadVideoSuccessful ? info.DownloadAudioId : info.DownloadVideoId;

            // A speed worker starts for every download except the audio part of a video-only item.
            if (!videoOnly || !audioPhase)
            {
                Thread speedThread = new Thread(new ParameterizedThreadStart(CalcSpeedWorker));
                speedThread.Start(item);
            }

            while (item != null)
            {
                if (stopped)
                    return;

                // While paused the loop only waits; PauseWorker's stop flag then ends it.
                if (item.State == AlnoZa.Utils.DliItem.ItemState.Paused)
                {
                    Thread.Sleep(100);
                    continue;
                }

                int error = 0;
                long downloaded = 0;
                bool downloadFinished = false;
                AlnoZa.Utils.dlhpr.getProgress(downloadId, ref downloaded, ref error, ref downloadFinished);

                if (error != 0)
                {
                    if (!stopped && errorEventHandler != null)
                    {
                        errorEventHandler(currentTaskId, currentChildId, error);
                    }
                    // An error in the video phase marks the video as failed; any other phase marks
                    // the audio as failed.
                    state = state == State.DetectionSucceeded ? State.DownloadVideoFailed : State.DownloadAudioFailed;
                    return;
                }

                if (double.IsInfinity(downloaded))
                {
                    downloaded = audioPhase ? audioSize : videoSize;
                }

                // Intermediate progress is sent only while below the expected size. With a size of
                // 0, only the final 100 is reported.
                if (downloaded < (audioPhase ? audioSize : videoSize))
                {
                    double progress;
                    if (!videoOnly)
                        progress = (double)downloaded / (double)videoSize * 100d;
                    else if (!audioPhase)
                        progress = (double)downloaded / (double)videoSize * 100d * videoShare;
                    else
                        progress = (double)downloaded / (double)audioSize * 100d * audioShare + videoShare * 100d;

                    if (!stopped && progressEventHandler != null)
                    {
                        progressEventHandler(currentTaskId, currentChildId, progress);
                    }
                }

                if (downloadFinished)
                {
                    log.Debug(StringTable.StringTable.GetString(69980));

                    // The video phase of a video-only item does not send 100, so the bar stays at
                    // its video share until the audio finishes.
                    if (!stopped && (audioPhase || !videoOnly) && progressEventHandler != null)
                    {
                        progressEventHandler(currentTaskId, currentChildId, 100d);
                    }

                    // Moves to the next phase's state, which DownloadItem, ResumeDownload and
                    // DownloadAudioAndMerge check afterwards.
                    state = state == State.DetectionSucceeded ? State.DownloadVideoSuccessful : State.DownloadAudioSucceeded;
                    return;
                }

                Thread.Sleep(300);
            }
        }
    }
}
