using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace AlnoZa.Utils
{
    /// <summary>Turns a downloaded caption track into a SubRip (.srt) file.</summary>
    public static partial class Google2SRTConverter
    {
        /// <summary>
        /// Reads the timed-text XML in inputFile (&lt;text start="s" dur="s"&gt;line&lt;/text&gt;, times in
        /// seconds) and writes each line as a numbered SubRip cue to srtFile (UTF-8).
        /// </summary>
        public static void SaveToSrt(string inputFile, string srtFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(inputFile);
            StringBuilder srt = new StringBuilder();
            int number = 0;
            foreach (XmlElement text in doc.GetElementsByTagName("text"))
            {
                double start = ParseSeconds(text.GetAttribute("start"));
                double duration = ParseSeconds(text.GetAttribute("dur"));
                // The captions' text is HTML-escaped once more inside the XML.
                string line = WebUtility.HtmlDecode(text.InnerText).Replace("\r\n", "\n").Trim();
                number++;
                srt.Append(number.ToString(CultureInfo.InvariantCulture)).Append("\r\n");
                srt.Append(FormatTime(start)).Append(" --> ").Append(FormatTime(start + duration)).Append("\r\n");
                srt.Append(line.Replace("\n", "\r\n")).Append("\r\n\r\n");
            }
            File.WriteAllText(srtFile, srt.ToString(), new UTF8Encoding(false));
        }

        private static double ParseSeconds(string value)
        {
            double seconds;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : 0;
        }

        /// <summary>SubRip's time: "hh:mm:ss,mmm".</summary>
        private static string FormatTime(double seconds)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(Math.Round(seconds * 1000));
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00},{3:000}",
                (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds);
        }
    }
}
