using System;
using System.Globalization;

namespace AlnoZa.Utils
{
    /// <summary>The YouTube lists the popular menu offers, and the dates of the weekly charts.</summary>
    public static partial class YouTubeHelper
    {
        public enum YoutubeTopListType
        {
            Youtube_History,
            Youtube_Explore,
            WorldwideTop,
            MusicTop,
            MostRecently,
            Trending,
            WeeklyTop,
            Billboard20,
            YouTube_Stars,
            YouTube_Rising_Stars,
            Youtube_WhatToWatch,
            Youtube_Videos,
            Youtube_Subscriptions,
            Youtube_MyVideos,
            Youtube_LiveDownload,
            Youtube_Shorts,
            YouTube_Music,
            YouTube_Published_Audio,
            YouTube_Auto_Generated,
            YouTube_Learning,
            YouTube_Nature_Audio,
            YouTube_Meeting_Recordings,
            YouTube_SamplePacks,
            YouTube_Audiobooks
        }

        // The lists' pages hang off the service root (DvsUrls), so that no entry leads off this machine.
        public static readonly string YOUTUBE_HISTORY_ID = DvsUrls.CompanyRootUrl + "feed/history";
        public static readonly string YOUTUBE_EXPLORE_ID = DvsUrls.CompanyRootUrl + "feed/explore";
        public static readonly string YOUTUBE_TOPLIST_WORLDWIDE_TOP_ID = DvsUrls.CompanyRootUrl + "feed/charts";
        public static readonly string YOUTUBE_TOPLIST_MUSIC_TOP_ID = DvsUrls.CompanyRootUrl + "feed/music";
        public static readonly string YOUTUBE_TOPLIST_RECENTLY_ID = DvsUrls.CompanyRootUrl + "feed/recent";
        public static readonly string YOUTUBE_TOPLIST_TRENDING_ID = DvsUrls.CompanyRootUrl + "feed/trending";

        /// <summary>
        /// The date ("yyyy-MM-dd") of the chart now current for the list: the Monday that starts
        /// this week for the weekly top, the Saturday that ends it for the Billboard chart (charts
        /// are dated by the end of their week), today for the other lists.
        /// </summary>
        public static string GetYouTubeTopListsDateString(YoutubeTopListType type)
        {
            DateTime today = DateTime.Today;
            DateTime date;
            switch (type)
            {
                case YoutubeTopListType.WeeklyTop:
                    date = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
                    break;
                case YoutubeTopListType.Billboard20:
                    date = today.AddDays(((int)DayOfWeek.Saturday - (int)today.DayOfWeek + 7) % 7);
                    break;
                default:
                    date = today;
                    break;
            }
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
