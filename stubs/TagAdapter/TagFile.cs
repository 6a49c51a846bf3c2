// Replaces the native tag library's interop (TagAdapterLib): the tags are written with TagLibSharp.
using System;
using System.Diagnostics;
using AlnoZa.Utils;
using TagLib;

namespace TagAdapterLib
{
    /// <summary>Puts tags and a cover picture into a media file with TagLibSharp.</summary>
    public static class TagFile
    {
        /// <summary>
        /// Writes the non-empty tags into the file (empty ones keep what the file has) and, when
        /// pictureFile is given, makes it the file's only picture, as front cover.
        /// </summary>
        public static void Write(string filePath, TagsInfo tags, string pictureFile)
        {
            using (File file = Open(filePath))
            {
                Tag tag = file.Tag;
                if (!string.IsNullOrEmpty(tags.Title))
                {
                    tag.Title = tags.Title;
                }
                if (!string.IsNullOrEmpty(tags.Artist))
                {
                    tag.Performers = new[] { tags.Artist };
                }
                if (!string.IsNullOrEmpty(tags.Album))
                {
                    tag.Album = tags.Album;
                }
                if (!string.IsNullOrEmpty(tags.Genre))
                {
                    tag.Genres = new[] { tags.Genre };
                }
                uint year;
                if (uint.TryParse(tags.Year, out year))
                {
                    tag.Year = year;
                }
                if (tags.Track > 0)
                {
                    tag.Track = (uint)tags.Track;
                }
                if (!string.IsNullOrEmpty(tags.Comment))
                {
                    tag.Comment = tags.Comment;
                }
                if (pictureFile != null)
                {
                    // Read from the data, as the cover file's name may carry no extension to tell its type.
                    Picture picture = new Picture(ByteVector.FromPath(pictureFile));
                    picture.Type = PictureType.FrontCover;
                    tag.Pictures = new IPicture[] { picture };
                }
                file.Save();
            }
        }

        /// <summary>
        /// TagLibSharp tells a file's type by its extension; a name without a known one (the program's
        /// output names can carry none) is opened as the type ffprobe reads from the content.
        /// </summary>
        private static File Open(string filePath)
        {
            try
            {
                return File.Create(filePath);
            }
            catch (UnsupportedFormatException)
            {
                return File.Create(filePath, "taglib/" + ContentType(filePath), ReadStyle.Average);
            }
        }

        /// <summary>The first format name ffprobe gives the file, as TagLibSharp names that type.</summary>
        private static string ContentType(string filePath)
        {
            ProcessStartInfo start = new ProcessStartInfo("ffprobe");
            start.Arguments = string.Format("-v error -show_entries format=format_name -of default=nw=1:nk=1 \"{0}\"", filePath);
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            start.RedirectStandardOutput = true;
            string output;
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            string format = output.Split(',')[0].Trim();
            switch (format)
            {
                case "mov":
                    return "mp4";
                case "matroska":
                    return "mkv";
                default:
                    return format;
            }
        }
    }
}
