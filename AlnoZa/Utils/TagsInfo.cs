namespace AlnoZa.Utils
{
    /// <summary>The media tags of one output file, as edited in the tags form and written into the file.</summary>
    public class TagsInfo
    {
        public string Title = "";
        public string Artist = "";
        public string Album = "";
        public string Genre = "";
        public string Year = "";
        public int Track;
        public string Comment = "";
        public Artworks Artworks = new Artworks();
        /// <summary>The picture file to attach as cover.</summary>
        public string ArtworkFileName;

        public TagsInfo()
        {
        }

        public TagsInfo(TagsInfo other)
        {
            Title = other.Title;
            Artist = other.Artist;
            Album = other.Album;
            Genre = other.Genre;
            Year = other.Year;
            Track = other.Track;
            Comment = other.Comment;
            Artworks = new Artworks(other.Artworks);
            ArtworkFileName = other.ArtworkFileName;
        }
    }

    /// <summary>The tags of a converted (or downloaded) file and whether the cover picture goes into it.</summary>
    public class ConversionInfo : TagsInfo
    {
        public bool AttachPicture;

        public ConversionInfo()
        {
        }

        public ConversionInfo(ConversionInfo other) : base(other)
        {
            AttachPicture = other.AttachPicture;
        }
    }

    /// <summary>The tags form's choices for a playlist: number the tracks, put in the current year, keep the video titles.</summary>
    public class TagsFormStateData
    {
        public bool AutoNumberTracks;
        public bool UseYear;
        public bool UseTitle;

        public TagsFormStateData()
        {
        }

        public TagsFormStateData(TagsFormStateData other)
        {
            AutoNumberTracks = other.AutoNumberTracks;
            UseYear = other.UseYear;
            UseTitle = other.UseTitle;
        }
    }

    /// <summary>One item's conversion: its input and output files, its tags (Info) and the tags form's state.</summary>
    public class ConversionItem
    {
        public string InFilePath;
        public string OutFilePath;
        public object Info;
        public object UserData;
        public TagsFormStateData StateData;

        public ConversionItem(string inFilePath, string outFilePath, object info, object userData, TagsFormStateData stateData)
        {
            InFilePath = inFilePath;
            OutFilePath = outFilePath;
            Info = info;
            UserData = userData;
            StateData = stateData;
        }
    }
}
