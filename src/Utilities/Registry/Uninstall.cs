/*
 * Writes the application's entry in the installed-programs list as a subkey of the Uninstall key
 * under CurrentUser, and removes it again. Write creates or opens the subkey named by the given
 * name in the given view, then stores each property under the value name the list expects,
 * skipping any property left null. Delete removes that subkey with everything below it.
 */
using Microsoft.Win32;

namespace Utilities.Registry
{
    /// <summary>
    /// The application's entry in the list of installed programs, under CurrentUser.
    /// </summary>
    public class Uninstall
    {
        /// <summary>
        /// The path is relative to the hive that CU opens; the entry itself is the subkey named by
        /// the name argument.
        /// </summary>
        private const string Root = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        public string Uninstaller { get; set; }
        public string DisplayName { get; set; }
        public string InstallLocation { get; set; }
        public string Publisher { get; set; }
        public string DisplayIcon { get; set; }
        public string AboutLink { get; set; }
        public string HelpLink { get; set; }
        public string Version { get; set; }

        public void Write(string name, RegistryView view)
        {
            using (RegistryKey key = CU.Create(Helpers.Combine(Root, name), view))
            {
                // Property names and value names differ: Uninstaller goes to UninstallString,
                // AboutLink to URLInfoAbout and Version to DisplayVersion.
                Set(key, "UninstallString", Uninstaller);
                Set(key, "DisplayName", DisplayName);
                Set(key, "InstallLocation", InstallLocation);
                Set(key, "Publisher", Publisher);
                Set(key, "DisplayIcon", DisplayIcon);
                Set(key, "URLInfoAbout", AboutLink);
                Set(key, "HelpLink", HelpLink);
                Set(key, "DisplayVersion", Version);
            }
        }

        /// <summary>
        /// A value that is not known is not written.
        /// </summary>
        private static void Set(RegistryKey key, string name, string value)
        {
            // A null property leaves any value already in the key untouched, so calling Write
            // again does not clear it; an empty string is written.
            if (value != null)
                key.SetValue(name, value);
        }

        /// <summary>
        /// Unlike Write, this takes no registry view. DeleteSubKeyTree throws if no subkey of that
        /// name exists.
        /// </summary>
        public static void Delete(string name)
        {
            using (RegistryKey key = CU.OpenWrite(Root))
            {
                key.DeleteSubKeyTree(name);
            }
        }
    }
}
