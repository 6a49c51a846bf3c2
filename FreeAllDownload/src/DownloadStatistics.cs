namespace FreeAllDownload
{
    /// <summary>
    /// The counts that Main.GetDownloadStatistics takes from the list, in the order the statistics
    /// window shows them. "Finished" items are those in the store's QueueItems, where Main puts an
    /// item once its download ends (AddDownloadItem); every other item in the list is still waiting.
    /// </summary>
    public class DownloadStatistics
    {
        private readonly int waiting;
        private readonly int finished;
        private readonly int waitingMulti;
        private readonly int finishedMulti;

        public DownloadStatistics(int waiting, int finished, int waitingMulti, int finishedMulti)
        {
            this.waiting = waiting;
            this.finished = finished;
            this.waitingMulti = waitingMulti;
            this.finishedMulti = finishedMulti;
        }

        public int GetTotalFiles() { return waiting; }

        public int GetTotalSize() { return finished; }

        public int GetUploadedSize() { return waitingMulti; }

        public int GetRemainedSize() { return finishedMulti; }
    }
}
