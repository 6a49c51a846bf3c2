using System.Collections.Generic;
using AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    public partial class DliItemInfo
    {
        /// <summary>The engine's download ids (dlhpr.download) of the video and of the separate audio stream; 0 = none.</summary>
        public uint DownloadVideoId;
        public uint DownloadAudioId;

        /// <summary>The cookies detection got, sent again with the download.</summary>
        public string Cookies;

        /// <summary>The caption URLs the engine found (dlhpr.getCcUrls).</summary>
        public string[] CcUrls;

        /// <summary>The number put into the output file name; -1 or 0 means none.</summary>
        public int IndexToAddToFileName;

        /// <summary>The detected streams that hold sound only.</summary>
        public List<VssHelpers.StreamDef> GetAudioStreams()
        {
            List<VssHelpers.StreamDef> streams = new List<VssHelpers.StreamDef>();
            foreach (VssHelpers.StreamDef stream in StreamDefs)
            {
                if (stream.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                {
                    streams.Add(stream);
                }
            }
            return streams;
        }
    }
}
