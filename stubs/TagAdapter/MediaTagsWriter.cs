// Replaces the native tag writer (AlnoZa.TagAdapter.MediaTagsWriter): tags and cover picture are
// written into the file with TagLibSharp (TagAdapterLib.TagFile); a video frame is taken with ffmpeg.
using System.IO;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using TagAdapter;
using TagAdapterLib;

namespace AlnoZa.TagAdapter
{
    public class MediaTagsWriter : IMediaTagsWriter
    {
        private static readonly ILogWriter log = Logger.GetLogger("MediaTagsWriter");

        private bool initialized;

        public bool Initialized
        {
            get { return initialized; }
        }

        /// <summary>The native writer took the program's key; TagLibSharp needs none, so the key is only logged.</summary>
        public void Init(string key)
        {
            log.Debug("MediaTagsWriter.Init: key " + (string.IsNullOrEmpty(key) ? "empty" : "given"));
            initialized = true;
        }

        /// <summary>
        /// Writes title, artist, album, genre, year, track and comment into the file and, when
        /// AttachPicture is set, the cover: ArtworkFileName, else the usable artwork; for
        /// FrameAsArtwork without a file a frame of the video is taken and recorded in Artworks.
        /// </summary>
        public void Write(string filePath, ConversionInfo info)
        {
            string pictureFile = null;
            if (info.AttachPicture)
            {
                pictureFile = !string.IsNullOrEmpty(info.ArtworkFileName) ? info.ArtworkFileName : info.Artworks.GetUsableArtworkFile();
                if (!File.Exists(pictureFile) && info.Artworks.UsableArtwork == ArtworkType.FrameAsArtwork)
                {
                    pictureFile = FileHelper.ExtractFrame(filePath);
                    if (pictureFile != null)
                    {
                        info.Artworks.Add(ArtworkType.FrameAsArtwork, pictureFile);
                        info.ArtworkFileName = pictureFile;
                    }
                }
                if (!File.Exists(pictureFile))
                {
                    pictureFile = null;
                }
            }
            log.Debug("MediaTagsWriter.Write: " + filePath + ", picture: " + pictureFile);
            TagFile.Write(filePath, info, pictureFile);
        }
    }
}
