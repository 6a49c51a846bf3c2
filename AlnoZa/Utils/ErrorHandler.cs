namespace AlnoZa.Utils
{
    /// <summary>Deals with errors that the program goes on after.</summary>
    public static partial class ErrorHandler
    {
        private static readonly ILogWriter Log = AlnoZa.AppFx.Logger.GetLogger("ErrorHandler");

        /// <summary>Writes the error to the log.</summary>
        public static void HandleException(string message)
        {
            Log.Error("Handled exception: " + message);
        }
    }
}
