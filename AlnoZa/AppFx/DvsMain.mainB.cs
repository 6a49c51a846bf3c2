namespace AlnoZa.AppFx
{
    public partial class DvsMain
    {
        /// <summary>The overall progress last shown for the taskbar button: percent done, and finished of all items.</summary>
        protected float progressValue;
        protected int progressFinished;
        protected int progressTotal;

        /// <summary>
        /// Shows the overall progress (0-100) of the running items, and how many of them are
        /// finished, on the program's taskbar button (changeProgressState sets its state).
        /// </summary>
        protected void displayProgress(float percent, int finished, int total)
        {
            progressValue = percent;
            progressFinished = finished;
            progressTotal = total;
        }
    }
}
