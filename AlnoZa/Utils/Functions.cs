using System;
using System.Diagnostics;
using System.Media;

namespace AlnoZa.Utils
{
    public static partial class Functions
    {
        public enum FinishSound { Success, Error }

        /// <summary>Plays the system's sound for a finished job.</summary>
        public static void PlayFinishSound(FinishSound sound)
        {
            (sound == FinishSound.Success ? SystemSounds.Asterisk : SystemSounds.Hand).Play();
        }

        /// <summary>True when the AVG antivirus, which slows many parallel connections, is running.</summary>
        public static bool checkForAVG()
        {
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.ProcessName.StartsWith("avg", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process ended while the list was read.
                }
            }
            return false;
        }
    }
}
