/*
 * Opens an existing LocalMachine key at the given path and registry view by passing the hive, view
 * and path to Helpers.OpenExisting, with false as its last argument.
 */
using Microsoft.Win32;

namespace Utilities.Registry
{
    /// <summary>
    /// Keys under LocalMachine.
    /// </summary>
    public static class LM
    {
        public static RegistryKey OpenRead(string path, RegistryView view)
        {
            return Helpers.OpenExisting(RegistryHive.LocalMachine, view, path, false);
        }
    }
}
