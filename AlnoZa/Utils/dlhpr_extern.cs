namespace AlnoZa.dlhpr_extern
{
    /// <summary>The media format of a detected stream; the format-first sort puts higher values first.</summary>
    public enum WebMediaFormatType
    {
        MEDIA_FORMAT_TYPE_UNKNOWN = 0,
        MEDIA_FORMAT_TYPE_AUDIO,
        MEDIA_FORMAT_TYPE_VIDEO_ONLY,
        MEDIA_FORMAT_TYPE_JPEG,
        MEDIA_FORMAT_TYPE_3GP,
        MEDIA_FORMAT_TYPE_FLV,
        MEDIA_FORMAT_TYPE_WEBM,
        MEDIA_FORMAT_TYPE_MP4
    }
}
