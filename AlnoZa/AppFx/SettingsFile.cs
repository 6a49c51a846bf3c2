/*
 * Stores name/text pairs as value elements under one settings root, and reads them back into a
 * caller-supplied dictionary. Read only adds or overwrites keys in that dictionary, so values
 * already in it survive unless the file names them. Write replaces the whole file with the
 * dictionary's current contents.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>Keeps settings in an XML file: &lt;settings&gt;&lt;value name="..."&gt;text&lt;/value&gt;...&lt;/settings&gt;.</summary>
    public class SettingsFile : IPropsReader
    {
        private readonly string path;

        public SettingsFile(string path)
        {
            this.path = path;
        }

        public void Read(IDictionary<string, string> values)
        {
            // A missing file leaves the dictionary exactly as it was given.
            if (!File.Exists(path))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // GetElementsByTagName matches value elements at any depth, not only direct children
            // of the root.
            foreach (XmlElement value in doc.DocumentElement.GetElementsByTagName("value"))
            {
                // If a name appears more than once, the later element wins, because the indexer
                // overwrites the earlier one.
                values[value.GetAttribute("name")] = value.InnerText;
            }
        }

        public void Write(IDictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            // XmlWriter.Create overwrites any existing file. The using block flushes and closes
            // it, so the file is complete only after the block ends.
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("settings");
                foreach (KeyValuePair<string, string> pair in values)
                {
                    writer.WriteStartElement("value");
                    writer.WriteAttributeString("name", pair.Key);
                    // WriteString escapes markup characters, so any text read back by Read comes
                    // out unchanged.
                    writer.WriteString(pair.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
