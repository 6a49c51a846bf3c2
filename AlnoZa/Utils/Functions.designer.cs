using System.Diagnostics;
using System.IO;

namespace AlnoZa.Utils
{
    public static partial class Functions
    {
        /// <summary>The program's menu text for the key; a key without a text is returned as it is.</summary>
        public static string GetString(string key)
        {
            return AlnoZa.Resources.Linguist.App.Strings.GetString(key);
        }

        /// <summary>Starts the maker's tool from the CommonBin folder, waiting for it when asked; a missing tool is skipped.</summary>
        public static void LaunchTool(Programs.ToolID tool, string arguments, bool wait)
        {
            string program = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, tool + ".exe");
            if (!File.Exists(program))
            {
                return;
            }
            Process process = Process.Start(new ProcessStartInfo(program, arguments));
            if (wait && process != null)
            {
                process.WaitForExit();
            }
        }

        /// <summary>Starts the log reporter (CommonBin\DVSReporter.exe), which sends the program's logs to support.</summary>
        public static void RunLogReport()
        {
            string program = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, "DVSReporter.exe");
            if (File.Exists(program))
            {
                Process.Start(new ProcessStartInfo(program));
            }
        }
    }
}
