using System;
using System.Collections.Generic;
using System.Globalization;
using AlnoZa.AppFxApi;

namespace AlnoZa.Utils
{
    /// <summary>Where a PropsProvider's values are kept between runs.</summary>
    public interface IPropsReader
    {
        /// <summary>Fills the values with what is stored, as text.</summary>
        void Read(IDictionary<string, string> values);

        void Write(IDictionary<string, string> values);
    }

    /// <summary>Registers the settings that are kept between runs.</summary>
    public interface IPropsSaveToHelper
    {
        /// <summary>Marks the value as kept, and sets it to the default while it has no value.</summary>
        void addStorableValue(string key, object defaultValue);
    }

    /// <summary>
    /// The program's settings: named values, read from an IPropsReader at the start and written
    /// back to it on Save. Values read from the store are text until a typed get converts them.
    /// </summary>
    public partial class PropsProvider : IPropsCache, IPropsSaveToHelper
    {
        private readonly IPropsReader reader;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<string> storableKeys = new List<string>();
        private readonly object sync = new object();

        public PropsProvider(IPropsReader reader)
        {
            this.reader = reader;
            if (reader != null)
            {
                Dictionary<string, string> stored = new Dictionary<string, string>();
                reader.Read(stored);
                foreach (KeyValuePair<string, string> pair in stored)
                {
                    values[pair.Key] = pair.Value;
                    storableKeys.Add(pair.Key);
                }
            }
        }

        /// <summary>The names of the values that Save keeps: those registered and those read from the store.</summary>
        public IList<string> StorableKeys
        {
            get
            {
                lock (sync)
                {
                    return new List<string>(storableKeys);
                }
            }
        }

        public void addStorableValue(string key, object defaultValue)
        {
            lock (sync)
            {
                if (!storableKeys.Contains(key))
                {
                    storableKeys.Add(key);
                }
                if (!values.ContainsKey(key))
                {
                    values[key] = defaultValue;
                }
            }
        }

        public void Save()
        {
            if (reader == null)
            {
                return;
            }
            Dictionary<string, string> stored = new Dictionary<string, string>();
            foreach (string key in StorableKeys)
            {
                stored[key] = getAsString(key);
            }
            reader.Write(stored);
        }

        public bool containsKey(string key)
        {
            lock (sync)
            {
                return values.ContainsKey(key);
            }
        }

        public void set(string key, object value)
        {
            lock (sync)
            {
                values[key] = value;
            }
        }

        public T get<T>(string key)
        {
            return get(key, default(T));
        }

        /// <summary>The value under key as a T; the default when it is missing or does not convert.</summary>
        public T get<T>(string key, T defaultValue)
        {
            object value;
            lock (sync)
            {
                if (!values.TryGetValue(key, out value) || value == null)
                {
                    return defaultValue;
                }
            }
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, value.ToString());
                }
                if (type == typeof(DateTime))
                {
                    return (T)(object)DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
                }
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public T Get<T>(string key, T defaultValue)
        {
            return get(key, defaultValue);
        }

        public bool getBool(string key)
        {
            return get(key, false);
        }

        public int getInt(string key)
        {
            return get(key, 0);
        }

        public string getString(string key)
        {
            return get<string>(key, "");
        }

        public string getAsString(string key)
        {
            object value;
            lock (sync)
            {
                values.TryGetValue(key, out value);
            }
            if (value == null)
            {
                return "";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
