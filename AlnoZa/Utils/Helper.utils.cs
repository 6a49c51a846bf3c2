using System;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Names and checks shared by the program and its framework.</summary>
    public static partial class Helper
    {
        /// <summary>The base name of the framework's common texts (the resources of CommonData).</summary>
        public const string RESOURCE_NAME = "AlnoZa.Resources.CommonData";

        /// <summary>
        /// True when the engine can do all its work: joining separate audio and video streams and
        /// converting need ffmpeg, looked for in the program's folder and on the PATH.
        /// </summary>
        public static bool isEngineFullFeatured()
        {
            string exe = Environment.OSVersion.Platform == PlatformID.Win32NT ? "ffmpeg.exe" : "ffmpeg";
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe)))
            {
                return true;
            }
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            foreach (string dir in path.Split(Path.PathSeparator))
            {
                if (dir.Length > 0 && File.Exists(Path.Combine(dir, exe)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
