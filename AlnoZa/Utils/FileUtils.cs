using System;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Folder and file-name helpers.</summary>
    public static class FileUtils
    {
        public enum DvsFolderType { AppData, CommonBin }

        /// <summary>
        /// The root of the program's data (settings, lists, log). The environment variable
        /// FREEALLDOWNLOAD_DATA moves it, so that tests and tries keep their own.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("FREEALLDOWNLOAD_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlnoZa");
                }
                return folder;
            }
        }

        public static string GetDvsPath(DvsFolderType type, string leaf)
        {
            string root = type == DvsFolderType.AppData ? DataFolder : AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(root, leaf ?? "");
        }

        /// <summary>Deletes what the folder holds, keeping the folder; pattern null means all.</summary>
        public static void EmptyDirectory(string folder, string pattern)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder, pattern ?? "*"))
            {
                File.Delete(file);
            }
            if (pattern == null)
            {
                foreach (string dir in Directory.GetDirectories(folder))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>Replaces the characters that no file name may hold with '_'.</summary>
        public static string MakeSafeName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            char[] chars = name.ToCharArray();
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0 || "\\/:*?\"<>|".IndexOf(chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars).Trim();
        }

        /// <summary>
        /// Returns the path itself while no file or folder stands there, else the first free
        /// "name (N).ext".
        /// </summary>
        public static string AppendIndexToFileName(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return path;
            }
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, i, ext));
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
