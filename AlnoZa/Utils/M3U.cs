using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// An extended M3U playlist of finished files. Save writes it into a folder as
    /// "Playlist yyyy-MM-dd HH-mm-ss.m3u", so an earlier playlist is not overwritten; files inside
    /// that folder are listed by relative path.
    /// </summary>
    public class M3U
    {
        private class Track
        {
            public string Title;
            public string FilePath;
            public int Duration;
        }

        private readonly List<Track> tracks = new List<Track>();

        /// <summary>Adds a file; duration in seconds, 0 or less when unknown.</summary>
        public void AddTrack(string title, string filePath, int duration)
        {
            tracks.Add(new Track { Title = title, FilePath = filePath, Duration = duration });
        }

        /// <summary>Writes the playlist into the folder.</summary>
        public void Save(string folder)
        {
            Directory.CreateDirectory(folder);
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            StringBuilder text = new StringBuilder();
            text.Append("#EXTM3U\r\n");
            foreach (Track track in tracks)
            {
                string path = Path.GetFullPath(track.FilePath);
                if (path.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring(fullFolder.Length);
                }
                text.AppendFormat("#EXTINF:{0},{1}\r\n", track.Duration > 0 ? track.Duration : -1, track.Title);
                text.Append(path).Append("\r\n");
            }
            string fileName = Path.Combine(folder, "Playlist " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".m3u");
            File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
        }
    }
}
