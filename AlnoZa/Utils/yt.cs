namespace AlnoZa.Utils
{
    /// <summary>YouTube addresses.</summary>
    public static partial class yt
    {
        /// <summary>
        /// The watch page of a video id ("https://www.youtube.com/watch?v=ID"), or its short form
        /// ("https://youtu.be/ID"). An id that already is an address is returned as it is.
        /// </summary>
        public static string makeVideoUrl(string id, bool shortForm)
        {
            if (id.Contains("://"))
            {
                return id;
            }
            return shortForm ? "https://youtu.be/" + id : "https://www.youtube.com/watch?v=" + id;
        }
    }
}
