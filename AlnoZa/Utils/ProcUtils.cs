using System;
using System.Diagnostics;

namespace AlnoZa.Utils
{
    /// <summary>Looks at the processes running on the machine.</summary>
    public static partial class ProcUtils
    {
        /// <summary>Download managers that catch the browser's downloads and get in the program's way.</summary>
        private static readonly string[] ThirdPartyProcessNames = { "IDMan", "fdm", "orbitdm", "FlashGet" };

        /// <summary>True when one of the known third-party download managers is running.</summary>
        public static bool Is3rdPartyRunning()
        {
            foreach (Process process in Process.GetProcesses())
            {
                string name;
                try
                {
                    name = process.ProcessName;
                }
                catch (InvalidOperationException)
                {
                    // The process ended while the list was read.
                    continue;
                }
                finally
                {
                    process.Dispose();
                }
                foreach (string thirdParty in ThirdPartyProcessNames)
                {
                    if (string.Equals(name, thirdParty, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
