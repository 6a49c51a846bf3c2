using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using AlnoZa.AppFxApi;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The program's fixed properties: the file "appprops.xml" beside the program
    /// (&lt;props&gt;&lt;prop name="..."&gt;value&lt;/prop&gt;...&lt;/props&gt;) and AppPath, the program's folder.
    /// A code object's value is "assembly file;type name", created on request. A prop with an "id"
    /// attribute is named by the program's hidden-string table: its key is the table's text for
    /// that id followed by the name, the same key the program's code builds.
    /// </summary>
    public class PropMan : IPropMan
    {
        public const string FileName = "appprops.xml";

        private readonly Dictionary<string, string> props = new Dictionary<string, string>();

        public PropMan(string appFolder)
        {
            if (!appFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                appFolder += Path.DirectorySeparatorChar;
            }
            props[Defs.PN.AppPath.ToString()] = appFolder;
            string file = Path.Combine(appFolder, FileName);
            if (!File.Exists(file))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlElement prop in doc.DocumentElement.GetElementsByTagName("prop"))
            {
                string id = prop.GetAttribute("id");
                string prefix = id.Length > 0 ? global::StringTable.StringTable.GetHiddenString(int.Parse(id)) : "";
                props[prefix + prop.GetAttribute("name")] = prop.InnerText;
            }
        }

        public string this[string name]
        {
            get
            {
                string value;
                return props.TryGetValue(name, out value) ? value : null;
            }
        }

        public bool ContainsKey(string name)
        {
            return props.ContainsKey(name);
        }

        public object GetObject(string name)
        {
            return this[name];
        }

        /// <summary>Creates the object the property names; null when it is not set or cannot be loaded.</summary>
        public object GetCodeObject(string name)
        {
            string value = this[name];
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            string[] parts = value.Split(';');
            try
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(this[Defs.PN.AppPath.ToString()], parts[0]));
                return Activator.CreateInstance(assembly.GetType(parts[1], true));
            }
            catch (Exception ex)
            {
                DvsMain.Log.Error("GetCodeObject(" + name + "): " + ex.Message);
                return null;
            }
        }
    }
}
