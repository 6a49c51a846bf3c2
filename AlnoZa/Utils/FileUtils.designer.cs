using System;
using System.Diagnostics;
using System.IO;

namespace AlnoZa.Utils
{
    public static partial class FileUtils
    {
        /// <summary>The folder itself, without a file name.</summary>
        public static string GetDvsPath(DvsFolderType type)
        {
            return GetDvsPath(type, null);
        }

        /// <summary>Shows the folder in the system's file manager.</summary>
        public static void OpenDirectory(string folder)
        {
            Process.Start(folder);
        }

        /// <summary>
        /// The folder when files can be written in it (it is created when missing); otherwise the
        /// alternative, so the caller can tell the choice was refused.
        /// </summary>
        public static string VerifyOutputFolder(string folder, string alternative)
        {
            try
            {
                Directory.CreateDirectory(folder);
                string probe = Path.Combine(folder, Path.GetRandomFileName());
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return folder;
            }
            catch (Exception)
            {
                return alternative;
            }
        }
    }
}
