using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>Where a cover picture comes from.</summary>
    public enum ArtworkType
    {
        /// <summary>The release's own cover, found by the tag lookup.</summary>
        Original,
        /// <summary>The video's thumbnail.</summary>
        FromYoutube,
        /// <summary>A frame taken from the video.</summary>
        FrameAsArtwork
    }

    /// <summary>The picture files known for one item, by origin, and the one to put into the tags.</summary>
    public class Artworks
    {
        public Dictionary<ArtworkType, string> Items = new Dictionary<ArtworkType, string>();

        public ArtworkType UsableArtwork;

        public Artworks()
        {
        }

        public Artworks(Artworks other)
        {
            Items = new Dictionary<ArtworkType, string>(other.Items);
            UsableArtwork = other.UsableArtwork;
        }

        /// <summary>Records the file for the origin; a later file of the same origin replaces it.</summary>
        public void Add(ArtworkType type, string fileName)
        {
            Items[type] = fileName;
        }

        /// <summary>The file of the usable origin, or null when none was recorded.</summary>
        public string GetUsableArtworkFile()
        {
            string fileName;
            return Items.TryGetValue(UsableArtwork, out fileName) ? fileName : null;
        }
    }
}
