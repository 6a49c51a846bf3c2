using System.IO;
using AlnoZa.dlhpr_extern;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
    public static class VideoDefs
    {
        /// <summary>True when the file's extension is one of a video format (mp4, flv, webm, 3gp, ...).</summary>
        public static bool IsVideoFormat(string fileName)
        {
            switch (MediaFormatHelper.GetFormatByExt(Path.GetExtension(fileName)))
            {
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4:
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV:
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM:
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP:
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY:
                    return true;
                default:
                    return false;
            }
        }
    }
}
