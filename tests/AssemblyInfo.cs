using Xunit;

// The program keeps process-wide state (the data folder in FREEALLDOWNLOAD_DATA, the log, the
// engine's properties, the clipboard), so the tests start one program at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
