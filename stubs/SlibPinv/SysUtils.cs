// Stand-in for the native system library's calls (AlnoZa.SlibPinv): Windows power and sound
// settings do not exist here, so each call logs what it was asked and reports success.
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace AlnoZa.SlibPinv
{
    public static class SysUtils
    {
        private static readonly ILogWriter log = Logger.GetLogger("SysUtils");

        /// <summary>Lets the system sleep again; 0 = done.</summary>
        public static int ActivateSystemSleep()
        {
            log.Debug("ActivateSystemSleep");
            return 0;
        }

        /// <summary>Keeps the system awake while downloads run; 0 = done.</summary>
        public static int DeactivateSystemSleep()
        {
            log.Debug("DeactivateSystemSleep");
            return 0;
        }

        public static void DisableClickSounds()
        {
        }
    }
}
