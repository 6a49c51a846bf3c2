// Stand-in for the native system helper (AlnoZa.Utils.SystemHelper): the native crash handler that writes crash reports does not exist here, so unhandled exceptions are written to the log instead.
using System;
using AlnoZa.AppFx;

namespace AlnoZa.Utils
{
    public static class SystemHelper
    {
        /// <summary>Whether the GPU transcoder can be used (the TranscoderAvailability setting).</summary>
        public enum ETranscoderAvailability
        {
            kNotAvailable = 0,
            kAvailable = 1
        }

        /// <summary>Installs the crash handler for this process: an unhandled exception is logged with its stack.</summary>
        public static void createCrashHandler(ref IntPtr crashHandler)
        {
            AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e)
            {
                Logger.GetLogger("CrashHandler").Error("Unhandled exception: " + e.ExceptionObject);
            };
        }
    }
}
