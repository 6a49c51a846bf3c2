// Replaces the RockId music-recognition service (AlnoZa.RockIdHelper, AlnoZa.RockId_EXTERN), which
// can't be had here: the stand-in recognises nothing, so an item keeps the tags it already has.
using System.Collections.Generic;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace AlnoZa.RockId_EXTERN
{
    /// <summary>The names of the entries a recognition fills in.</summary>
    public enum RockIdEntryIds
    {
        Artist,
        Track,
        Release,
        ReleaseGenre,
        ReleaseDate,
        TrackNumber,
        ReleaseArtworkUrl
    }
}

namespace AlnoZa.RockIdHelper
{
    /// <summary>One entry of a recognition result.</summary>
    public class DictEntry
    {
        private readonly string value;

        public DictEntry(string value)
        {
            this.value = value;
        }

        public string GetValue()
        {
            return value;
        }
    }

    /// <summary>The entries of a recognition result by name; a missing entry has a null value.</summary>
    public class DictHelper
    {
        private readonly Dictionary<string, string> entries = new Dictionary<string, string>();

        public DictEntry FindEntry(string name)
        {
            string value;
            entries.TryGetValue(name, out value);
            return new DictEntry(value);
        }

        public void Clear()
        {
            entries.Clear();
        }
    }

    public class RockIdHelper
    {
        private static readonly ILogWriter log = Logger.GetLogger("RockIdHelper");

        /// <summary>
        /// Would fill result with what the service recognises in the file. The service is not
        /// here: nothing is recognised, result stays empty and 0 is returned, so the caller goes
        /// on with the tags it has.
        /// </summary>
        public int Analyze(string filePath, DictHelper result)
        {
            log.Debug("RockIdHelper.Analyze: recognition service not available, " + filePath);
            result.Clear();
            return 0;
        }
    }
}
