using System.Collections.Generic;
using AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The media streams that detection finds, and helpers over them.
    /// </summary>
    public static class VssHelpers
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

        public static StreamDef GetStreamDefById(List<StreamDef> streams, ulong id)
        {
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
