namespace AlnoZa.Utils
{
    /// <summary>Texts of the shared framework, by number.</summary>
    public static partial class dvs
    {
        /// <summary>Caption of the tagging messages.</summary>
        public static string S500082 { get { return "Tags"; } }

        /// <summary>The music service did not recognise the track.</summary>
        public static string S500145 { get { return "The track could not be recognised. Please enter its tags by hand."; } }

        /// <summary>Tagging failed for another reason.</summary>
        public static string S500146 { get { return "The tags of this file could not be found."; } }
    }
}
