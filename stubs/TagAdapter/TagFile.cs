// Replaces the native tag library's interop (TagAdapterLib): the tags are written with TagLibSharp.
using System;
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
            using (File file = File.Create(filePath))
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
                    Picture picture = new Picture(pictureFile);
                    picture.Type = PictureType.FrontCover;
                    tag.Pictures = new IPicture[] { picture };
                }
                file.Save();
            }
        }
    }
}
