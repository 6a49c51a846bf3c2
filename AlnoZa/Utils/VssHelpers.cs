/*
 * Describes one detected media stream and builds its display texts: the standard such as "720p", a
 * size text, and a combined label for format menus. It also looks up a stream by id.
 */
using System.Collections.Generic;
using AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The media streams that detection finds, and helpers over them.
    /// </summary>
    public static partial class VssHelpers
    {
        public class StreamDef
        {
            public ulong Id;
            public string StreamUrl;
            public WebMediaFormatType VideoFormat;
            public uint FrameWidth;
            public uint FrameHeight;
            public ulong Size;
            public string FormatId;
            public uint DRStandard;
        }

        /// <summary>"720p" for a stream of standard 720; "" when the standard is unknown.</summary>
        public static string GetStreamDRStandardStr(StreamDef stream)
        {
            return stream.DRStandard > 0 ? stream.DRStandard + "p" : "";
        }

        /// <summary>
        /// Only the size argument is used, not stream.Size; 0 gives "", so the long text drops its
        /// size part.
        /// </summary>
        public static string GetStreamSizeStr(StreamDef stream, ulong size)
        {
            return size > 0 ? U.ToSmartSizeString(size, false) : "";
        }

        /// <summary>What a format menu shows for the stream: container, frame size, standard and size.</summary>
        public static string StreamDefToLongString(StreamDef stream, ulong size)
        {
            // Audio shows as "Audio"; other formats show their extension in capitals, and an
            // unknown format shows nothing. For example, MP4 with 1280x720, standard 720 and a
            // nonzero size gives "MP4 1280x720 (720p), " followed by the size text.
            string text = stream.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO
                ? "Audio"
                : MediaFormatHelper.fileExtensionByFormat(stream.VideoFormat).TrimStart('.').ToUpperInvariant();
            // The frame size appears only when both sides are nonzero; with an unknown format the
            // text then starts with the space.
            if (stream.FrameWidth > 0 && stream.FrameHeight > 0)
            {
                text += " " + stream.FrameWidth + "x" + stream.FrameHeight;
            }
            string standard = GetStreamDRStandardStr(stream);
            if (standard.Length > 0)
            {
                text += " (" + standard + ")";
            }
            string sizeText = GetStreamSizeStr(stream, size);
            return sizeText.Length > 0 ? text + ", " + sizeText : text;
        }

        public static StreamDef GetStreamDefById(List<StreamDef> streams, ulong id)
        {
            // A linear scan that returns the first stream with the id, or null when none matches,
            // so a duplicate id after the first is never returned.
            foreach (StreamDef stream in streams)
            {
                if (stream.Id == id)
                {
                    return stream;
                }
            }
            return null;
        }
    }
}
