namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    /// <summary>The graphics card that can encode video (the TranscoderAvailableType setting).</summary>
    public enum EGpuTranscoder
    {
        kGpu_None,
        kGpu_CUDA,
        kGpu_ATI
    }
}
