/*
 * Works with the registry in two ways. An instance is bound to one key under HKCU or HKLM and must
 * be opened before values are set or deleted. The static helpers open, read or write a single
 * value and close the key each time.
 */
using Microsoft.Win32;

namespace AlnoZa.Utils
{
    /// <summary>Reads and writes registry values (under Mono: its registry file store).</summary>
    public partial class Regedit
    {
        public enum HKEY { HKEY_CURRENT_USER, HKEY_LOCAL_MACHINE }

        private readonly RegistryKey root;
        private readonly string path;
        private RegistryKey key;

        public Regedit(HKEY hkey, string path, bool create)
        {
            root = hkey == HKEY.HKEY_LOCAL_MACHINE ? Registry.LocalMachine : Registry.CurrentUser;
            this.path = path;
            if (create)
            {
                // With create, the key is made at once and the handle closed; Open opens it again
                // later.
                root.CreateSubKey(path).Close();
            }
        }

        public Regedit(string path) : this(HKEY.HKEY_CURRENT_USER, path, false)
        {
        }

        /// <summary>Opens the key; false when it does not exist.</summary>
        public bool Open(bool writable)
        {
            // Writable opening goes through CreateSubKey, which also creates a missing key, so
            // only read-only opening returns false for a missing key.
            key = writable ? root.CreateSubKey(path) : root.OpenSubKey(path, false);
            return key != null;
        }

        public bool IsValueExists(string name)
        {
            return key != null && key.GetValue(name) != null;
        }

        /// <summary>
        /// SetValue and DeleteValue need a successful Open(true) first, because key is null before
        /// Open.
        /// </summary>
        public void SetValue(string name, object value)
        {
            key.SetValue(name, value);
        }

        public void DeleteValue(string name, bool throwOnMissing)
        {
            // With throwOnMissing false, deleting an absent value is not an error.
            key.DeleteValue(name, throwOnMissing);
        }

        private static RegistryKey Root(bool localMachine)
        {
            return localMachine ? Registry.LocalMachine : Registry.CurrentUser;
        }

        private static object Read(bool localMachine, string path, string name)
        {
            using (RegistryKey key = Root(localMachine).OpenSubKey(path, false))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        public static int ReadInt(bool localMachine, string path, string name, int defaultValue)
        {
            // Parses the value's text, so both a DWORD 3 and the string "3" give 3. A missing key
            // or value, or text that does not parse, gives defaultValue.
            object value = Read(localMachine, path, name);
            int result;
            return value != null && int.TryParse(value.ToString(), out result) ? result : defaultValue;
        }

        public static string ReadString(bool localMachine, string path, string name, string defaultValue)
        {
            object value = Read(localMachine, path, name);
            return value != null ? value.ToString() : defaultValue;
        }

        public static void WriteValue(bool localMachine, string path, string name, object value)
        {
            // CreateSubKey makes any missing keys along the path; SetValue stores an int as a
            // DWORD and a string as text.
            using (RegistryKey key = Root(localMachine).CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }
    }
}
