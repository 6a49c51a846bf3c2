// Replaces the iTunes link (AlnoZa.VideoFileToIPOD_EXTERN, iTunes' COM interface), which can't be
// had here: iTunes answers "not installed" and no iTunes playlist can be made.
using System;
using System.Collections.Generic;

namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    public static class ITunesApp
    {
        /// <summary>iTunes is never installed here.</summary>
        public static bool IsInstalled
        {
            get { return false; }
        }

        public static void CreatePlaylist(IList<string> fileNames, string description)
        {
            throw new InvalidOperationException("iTunes is not installed");
        }
    }
}

namespace AlnoZa.VideoUtils
{
    public static class iTunesHelper
    {
        public static bool IsITtunesInstalled
        {
            get { return AlnoZa.VideoFileToIPOD_EXTERN.ITunesApp.IsInstalled; }
        }
    }
}
