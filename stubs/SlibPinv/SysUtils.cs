// Stand-in for the native system library's calls: Windows power and sound settings and the volume
// serial do not exist here, so each call logs what it was asked and reports success.
using System.IO;
using AlnoZa.AppFx;

namespace AlnoZa.Utils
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

        /// <summary>
        /// Identifies the machine for activation. There is no volume serial here: the machine's id
        /// (/etc/machine-id) is folded into a number instead; 0 when it cannot be read.
        /// </summary>
        public static ulong GetDiskSerialNumber(string folder)
        {
            const string machineIdFile = "/etc/machine-id";
            if (!File.Exists(machineIdFile))
            {
                return 0;
            }
            ulong hash = 14695981039346656037UL;
            foreach (char c in File.ReadAllText(machineIdFile).Trim())
            {
                hash = (hash ^ c) * 1099511628211UL;
            }
            return hash;
        }

        public static void DisableClickSounds()
        {
        }
    }
}
