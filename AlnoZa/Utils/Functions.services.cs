using AlnoZa.AppFx;

namespace AlnoZa.Utils
{
    public static partial class Functions
    {
        /// <summary>
        /// Asks for the computer to be switched off when the downloads are done. The request is
        /// written to the log only: the computer is not switched off from here.
        /// </summary>
        public static void Shutdown(bool bForce, bool bPowerOff)
        {
            Logger.GetLogger("Functions").Info("Shutdown requested (force: " + bForce + ", power off: " + bPowerOff + "); the computer is left running");
        }
    }
}
