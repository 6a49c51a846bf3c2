using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace AlnoZa.Presets
{
    /// <summary>
    /// The presets of one presets file, in file order, with their categories in the order they
    /// first appear and the file's default preset (an index into Presets) and default category.
    /// The file looks like this:
    /// <code>
    /// &lt;Presets DefaultPreset="0" DefaultCategory="Video"&gt;
    ///   &lt;Preset Name="..." Category="..." Description="..." Extension="mp3" Container="mp3"
    ///           AudioFormat="1" AudioBitrate="192" AudioSampleRate="44100" AudioChannels="2"
    ///           VideoCodec="" VideoBitrate="0" VideoWidth="0" VideoHeight="0" VideoFrameRate="0"
    ///           AdditionalParams="" /&gt;
    /// &lt;/Presets&gt;
    /// </code>
    /// Attributes left out take their empty or zero value.
    /// </summary>
    public class PresetCollection
    {
        private readonly List<Preset> presets = new List<Preset>();
        private readonly List<string> categories = new List<string>();

        public IList<Preset> Presets
        {
            get { return presets; }
        }

        public IList<string> Categories
        {
            get { return categories; }
        }

        public int DefaultPreset { get; set; }

        public string DefaultCategory { get; set; }

        public PresetCollection()
        {
            DefaultCategory = "";
        }

        /// <summary>
        /// Reads the presets file at path, replacing what the collection held. A missing,
        /// unreadable or malformed file throws.
        /// </summary>
        public void Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            using (System.IO.FileStream stream = System.IO.File.OpenRead(path))
            {
                doc.Load(stream);
            }

            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != "Presets")
                throw new InvalidDataException("'" + path + "' is not a presets file");

            List<Preset> loaded = new List<Preset>();
            foreach (XmlElement e in root.GetElementsByTagName("Preset"))
            {
                Preset p = new Preset();
                p.Name = e.GetAttribute("Name");
                p.Category = e.GetAttribute("Category");
                p.Description = e.GetAttribute("Description");
                p.Extension = e.GetAttribute("Extension");
                p.Container = e.GetAttribute("Container");
                p.AdditionalParams = e.GetAttribute("AdditionalParams");
                p.AudioFormat = ReadInt(e, "AudioFormat");
                p.AudioBitrate = ReadInt(e, "AudioBitrate");
                p.AudioSampleRate = ReadInt(e, "AudioSampleRate");
                p.AudioChannels = ReadInt(e, "AudioChannels");
                p.VideoCodec = e.GetAttribute("VideoCodec");
                p.VideoBitrate = ReadInt(e, "VideoBitrate");
                p.VideoWidth = ReadInt(e, "VideoWidth");
                p.VideoHeight = ReadInt(e, "VideoHeight");
                string rate = e.GetAttribute("VideoFrameRate");
                p.VideoFrameRate = rate.Length == 0 ? 0 : double.Parse(rate, CultureInfo.InvariantCulture);
                loaded.Add(p);
            }

            presets.Clear();
            categories.Clear();
            foreach (Preset p in loaded)
            {
                presets.Add(p);
                if (!categories.Contains(p.Category))
                    categories.Add(p.Category);
            }

            DefaultPreset = ReadInt(root, "DefaultPreset");
            DefaultCategory = root.GetAttribute("DefaultCategory");
        }

        private static int ReadInt(XmlElement e, string name)
        {
            string value = e.GetAttribute(name);
            return value.Length == 0 ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
