namespace FreeAllDownload
{
    /// <summary>
    /// The counts that Main.GetDownloadStatistics takes from the list, in the order the statistics
    /// window shows them.
    /// </summary>
    public class DownloadStatistics
    {
        private readonly int notStarted;
        private readonly int scheduled;
        private readonly int notStartedMulti;
        private readonly int scheduledMulti;

        public DownloadStatistics(int notStarted, int scheduled, int notStartedMulti, int scheduledMulti)
        {
            this.notStarted = notStarted;
            this.scheduled = scheduled;
            this.notStartedMulti = notStartedMulti;
            this.scheduledMulti = scheduledMulti;
        }

        public int GetTotalFiles() { return notStarted; }

        public int GetTotalSize() { return scheduled; }

        public int GetUploadedSize() { return notStartedMulti; }

        public int GetRemainedSize() { return scheduledMulti; }
    }
}
