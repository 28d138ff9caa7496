/*
 * Creates and removes shortcuts to the installed program in the user's Desktop, Programs and
 * Startup folders. GeneralOptionsSetter runs as a work unit and, once Properties reports
 * IsCompleted, adds each shortcut whose option key config.Mark accepts. All three adders lead into
 * AddShortcutForExe, which reads the target path, working directory and shortcut name from a fresh
 * Properties over the same configuration. DeleteAll removes the file of that name from all three
 * folders, whether or not it was created.
 */
using System;
using System.IO;
using Utilities;

namespace Core
{
    public class GeneralOptionsSetter : IWorkUnit
    {
        public void Run(Configuration config)
        {
            // Desktop, Startup, optional shortcuts
            Properties prop = new Properties(config);
            if (prop.IsCompleted)
            {
                if (config.Mark("opt.desktop"))
                    GeneralOptions.AddDesktopShortcut(config);
                if (config.Mark("opt.menu"))
                    GeneralOptions.AddAppMenuShortcut(config);
                if (config.Mark("opt.startup"))
                    GeneralOptions.AddAppToStartUp(config);
            }
        }
    }

    public static class GeneralOptions
    {
        public static void AddDesktopShortcut(Configuration config)
        {
            AddShortcutForExe(config, Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
        }

        public static void AddAppMenuShortcut(Configuration config)
        {
            AddShortcutForExe(config, Environment.GetFolderPath(Environment.SpecialFolder.Programs));
        }

        public static void AddAppToStartUp(Configuration config)
        {
            AddShortcutForExe(config, Environment.GetFolderPath(Environment.SpecialFolder.Startup));
        }

        public static void AddShortcutForExe(Configuration config, string dir)
        {
            Properties props = new Properties(config);

            Shortcut sh = new Shortcut();
            sh.Link = props.InstallPath;
            sh.Description = AppText.Text["thesis"];
            sh.WorkDir = props.InstallDir;
            // The file name comes from ShortcutName, so DeleteAll finds these files again only
            // while that name stays the same.
            string path = Path.Combine(dir, props.ShortcutName);
            sh.Create(path);
        }

        public static void DeleteAll(Configuration config)
        {
            Properties props = new Properties(config);
            string name = props.ShortcutName;
            RemoveShortcut(Environment.SpecialFolder.Desktop, name);
            RemoveShortcut(Environment.SpecialFolder.Programs, name);
            RemoveShortcut(Environment.SpecialFolder.Startup, name);
        }

        public static void RemoveShortcut(Environment.SpecialFolder specFolder, string name)
        {
            string path = Environment.GetFolderPath(specFolder);
            // File.Delete does nothing when the file is absent, so a shortcut that was never
            // created is passed over without error.
            File.Delete(Path.Combine(path, name));
        }
    }

}
