/*
 * Queues playlist-parsing requests and runs them one at a time on a background thread, passing
 * each result to a completion callback. AddTask and RemoveTask change the queue under a shared
 * lock and start the worker when work remains. TaskLoop pops requests in order, runs
 * dlhpr.parsePlaylist into two reusable StringBuilders, removes the job and invokes
 * completedEventHandler. Stop sets a flag and cancels the current parse, so the loop exits before
 * taking the next request. On exit the worker drops its buffers and, under the lock, restarts if
 * tasks arrived meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using AlnoZa.Utils;

namespace FreeAllDownload
{
    public class PlaylistParser
    {
        /// <summary>
        /// TaskId identifies the request for removal and in the callback; the other fields go to
        /// parsePlaylist unchanged.
        /// </summary>
        private class PlaylistTask
        {
            public uint TaskId;
            public string Url;
            public int OriginalUrlType;
            public int SubType;

            public PlaylistTask(uint taskId, string url, int nOriginalUrlType, int nSubType)
            {
                this.TaskId = taskId;
                this.Url = url;
                this.OriginalUrlType = nOriginalUrlType;
                this.SubType = nSubType;
            }
        }

        /// <summary>
        /// Receives the task id, the value parsePlaylist returned, and the info and URL buffers
        /// after Utf8ToUnicode conversion; it is invoked on the worker thread.
        /// </summary>
        public delegate void OnCompletedEventHandler(uint taskID, int nErrCode, string sInfo, string sPlaylistUrls);

        private ILogWriter m_log;

        private Thread m_thread;


        /// <summary>
        /// Capacity of the URL output buffer, also passed with it to parsePlaylist as its limit.
        /// </summary>
        static private uint kMaxUrlLength = 84000000;
        private StringBuilder m_bufferUrl;

        static private uint kMaxInfoLength = 5000;
        private StringBuilder m_bufferInfo;

        private List<PlaylistTask> m_requests;

        /// <summary>
        /// Serializes queue changes in AddTask, RemoveTask, RemoveAllTasks and popRequest, and the
        /// worker's final handoff of m_thread.
        /// </summary>
        private object m_lock;
        /// <summary>
        /// The request being parsed; Stop and RemoveTask read it to cancel that parse by its URL.
        /// </summary>
        private PlaylistTask m_currentRequest;


        /// <summary>
        /// Set by Stop but reset to false when a worker starts, so a Stop made before a new worker
        /// begins is cleared.
        /// </summary>
        private bool m_bStop;
        
        public OnCompletedEventHandler completedEventHandler;

        public PlaylistParser(ILogWriter log = null)
        {
            m_bufferUrl = new StringBuilder((int)kMaxUrlLength);
            m_bufferInfo = new StringBuilder((int)kMaxInfoLength);
            m_requests = new List<PlaylistTask>();
            m_lock = new object();
            if (log != null)
            {
                SetLogger(log);
            }
        }

        public void SetLogger(ILogWriter log)
        {
            m_log = log;
        }

        public void AddTask(uint taskId, string sUrl, int nOriginalUrlType, int nSubType)
        {
            lock(m_lock)
            {
                m_requests.Add(new PlaylistTask(taskId, sUrl, nOriginalUrlType, nSubType));
                Start();
            }
        }

        /// <summary>
        /// Linear search by id that returns null when the id is absent; List.Remove then removes
        /// nothing. Callers hold m_lock.
        /// </summary>
        private PlaylistTask findRequest(uint taskID)
        {
            for (int i = 0; i < m_requests.Count; ++i)
            {
                PlaylistTask r = m_requests[i] as PlaylistTask;
                if (r.TaskId == taskID)
                    return r;
            }
            return null;
        }

        public void RemoveTask(uint taskId)
        {
            lock (m_lock)
            {
                if (m_currentRequest != null && m_currentRequest.TaskId == taskId)
                {
                    // TaskLoop still reads the request once the parse returns, and reports it.
                    dlhpr.stopParsingPlaylist(m_currentRequest.Url);
                }

                // The request in progress was already popped, so for it this finds nothing and
                // only the stop call above applies.
                m_requests.Remove(findRequest(taskId));

                if (m_requests.Count > 0)
                {
                    Start();
                }
            }
        }

        public void RemoveAllTasks()
        {
            lock (m_lock)
            {
                // Stop sets the flag and cancels the current parse; the cleared queue also ends
                // the loop condition.
                Stop();

                m_requests.Clear();
                m_currentRequest = null;
            }
        }

        private PlaylistTask popRequest()
        {
            PlaylistTask r = null;

            lock (m_lock)
            {
                if (m_requests.Count > 0)
                {
                    r = m_requests[0];
                    m_requests.Remove(r);
                }
            }

            return r;
        }

        /// <summary>
        /// A live worker makes this return false and change nothing. Otherwise fresh buffers are
        /// built, because the previous worker set them to null on exit.
        /// </summary>
        public bool Start()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                return false;
            }

            m_bufferInfo = new StringBuilder((int)kMaxInfoLength);
            m_bufferUrl = new StringBuilder((int)kMaxUrlLength);

            m_thread = new Thread(TaskLoop);
            m_thread.Start();

            return true;
        }

        /// <summary>
        /// Signals the cooperative stop first, then aborts the thread only if it is still alive;
        /// returns true in every case.
        /// </summary>
        public bool StopImmediatly()
        {
            Stop();
            if (m_thread != null && m_thread.IsAlive)
            {
                m_thread.Abort();
            }
            return true;
        }

        public bool Stop()
        {
            m_bStop = true;
            // Copied to a local so m_currentRequest changing between the null check and the call
            // cannot cause a null dereference.
            PlaylistTask current = m_currentRequest;
            if (current != null)
            {
                dlhpr.stopParsingPlaylist(current.Url);
            }
            return true;
        }

        private void TaskLoop()
        {
            int ret;

            if (m_log != null)
            {
                m_log.Debug("Playlist parsing thread started");
            }
            m_bStop = false;

            // Count is read without the lock; popRequest checks again under it.
            while(m_requests.Count > 0)
            {
                // The stop check comes before the pop, so the next request stays queued.
                if (m_bStop) {
                    break;
                }

                // получаем текущий запрос
                m_currentRequest = popRequest();
                // RemoveTask may have taken the last request since the loop's check.
                if (m_currentRequest == null)
                    break;

                // очищаем входные и выходные данные
                m_bufferUrl.Length = 0;
                // parsePlaylist writes into these builders, so clearing them keeps one request's
                // output out of the next result.
                m_bufferInfo.Length = 0;

                // запускаем разбор
                ret = dlhpr.parsePlaylist(m_currentRequest.Url, m_currentRequest.OriginalUrlType, m_currentRequest.SubType, m_bufferInfo, kMaxInfoLength, m_bufferUrl, kMaxUrlLength);

                // очищаем структуры после выполнения задачи
                dlhpr.dlhpr_removeJob(m_currentRequest.TaskId);

                // Runs outside the lock, so the handler can call AddTask; Start then sees this
                // worker alive and the loop picks the task up.
                if (completedEventHandler != null) {
                    completedEventHandler.Invoke( m_currentRequest.TaskId, ret, Functions.Utf8ToUnicode(m_bufferInfo.ToString()).ToString(), Functions.Utf8ToUnicode(m_bufferUrl.ToString()));
                }
            }

            m_bufferUrl.Length = 0;
            m_bufferInfo.Length = 0;
            // Shrinking the capacity and dropping the references lets GC.Collect reclaim the large
            // URL buffer.
            m_bufferUrl.Capacity = 1;
            m_bufferInfo.Capacity = 1;

            m_bufferUrl = null;
            m_bufferInfo = null;
            GC.Collect();

            if (m_log != null)
            {
                m_log.Debug("parsePlaylist has been stopped");
            }

            // A task added while this worker was leaving found it alive, so Start began no other
            // worker: it is started here. Once this lock is left, Start no longer sees this one.
            lock (m_lock)
            {
                m_thread = null;
                if (m_requests.Count > 0)
                {
                    Start();
                }
            }
        }

    }
}
