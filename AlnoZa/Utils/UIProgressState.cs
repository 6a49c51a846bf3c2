namespace AlnoZa.Utils
{
    /// <summary>The state of the progress shown on the program's taskbar button.</summary>
    public enum UIProgressState
    {
        NoProgress = 0,
        Paused = 8
    }
}
