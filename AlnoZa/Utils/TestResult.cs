namespace AlnoZa.Utils
{
    /// <summary>The outcome of an item's step, as the program's test log records it.</summary>
    public enum TestResult
    {
        Unknown, Pending, Success, Completed, DetectionSuccess, DetectionFailed, DownloadingSuccess, DownloadingCompleted,
        DownloadingFailed, DownloadFailed, ConversionSuccess, ConversionFailed, ItemConversionFailed, ProcessCompleted,
        PlaylistSuccess, PlaylistFailed, VideoNotFound
    }

    /// <summary>The order in which the download queue takes its items.</summary>
    public enum DownloadQueue
    {
        Parallel, Sequential
    }
}
