using Microsoft.Win32;

namespace Utilities.Registry
{
    /// <summary>
    /// Keys under CurrentUser.
    /// </summary>
    public static class CU
    {
        public static RegistryKey OpenRead(string path)
        {
            return Helpers.OpenExisting(RegistryHive.CurrentUser, RegistryView.Default, path, false);
        }

        public static RegistryKey OpenWrite(string path)
        {
            return Helpers.OpenExisting(RegistryHive.CurrentUser, RegistryView.Default, path, true);
        }

        /// <summary>
        /// Opens the key for writing, creating it where it is absent.
        /// </summary>
        public static RegistryKey Create(string path, RegistryView view)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view))
            {
                return root.CreateSubKey(path) ?? throw new KeyException(path);
            }
        }
    }
}
