using Microsoft.Win32;

namespace Utilities.Registry
{
    public static class Helpers
    {
        /// <summary>
        /// Joins the parts of a key path with a backslash.
        /// </summary>
        public static string Combine(params string[] parts)
        {
            return string.Join("\\", parts);
        }

        /// <summary>
        /// The DWORD value, or def when it is absent or of another kind.
        /// </summary>
        public static int ReadInt(RegistryKey key, string name, int def)
        {
            return key.GetValue(name) is int value ? value : def;
        }

        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        public static RegistryKey Open(RegistryHive hive, string name, bool writable)
        {
            return Open(hive, RegistryView.Default, name, writable);
        }

        /// <summary>
        /// Throws KeyException when the key is absent.
        /// </summary>
        internal static RegistryKey OpenExisting(RegistryHive hive, RegistryView view, string name, bool writable)
        {
            return Open(hive, view, name, writable) ?? throw new KeyException(name);
        }

        private static RegistryKey Open(RegistryHive hive, RegistryView view, string name, bool writable)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
            {
                return root.OpenSubKey(name, writable);
            }
        }
    }
}
