namespace AlnoZa.Utils
{
    /// <summary>Writes an item's tags and cover picture into its media file.</summary>
    public interface IMediaTagsWriter
    {
        bool Initialized { get; }

        void Init(string key);

        void Write(string filePath, ConversionInfo info);
    }
}
