/*
 * Removes an installation: subfolders and files of the current folder, the profile, local and
 * temporary folders, option data through GeneralOptions, the application registry tree and the
 * uninstall entry. It then sets the complete mark. Each step swallows its expected errors, so one
 * failure does not stop the rest. The stored report URL and partner id are copied into the
 * configuration before the SOFTWARE subtree is deleted.
 */
using System;
using System.IO;
using System.Security;
using Microsoft.Win32;
using Utilities;
using Utilities.Registry;

namespace Core
{
  public static class UninstallTasks
  {
    public static void Uninstalling(Configuration config)
    {
      Properties prop = new Properties(config);

      // Рабочий каталог - каталог установки (не AppData)
      string instDir = prop.CurrentDir;

      foreach (string dir in Directory.EnumerateDirectories(prop.CurrentDir)) {
        try {
          Directory.Delete(dir, true);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
      }

      // Каталог установки
      // Корневой, не AppData!
      string exename = Path.GetFileName(prop.CurrentExe);
      foreach (string file in Directory.EnumerateFiles(instDir)) {
        // The running program's own file is skipped by name, so the executable doing the removal
        // stays.
        if (Path.GetFileName(file) == exename) continue;

        try {
          File.Delete(file);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
      }

      // Профильная папка
      DeleteDir(prop.AppDataDir);
      // Профильная папка локальная
      DeleteDir(prop.AppDataLocalDir);
      // Временная папка
      DeleteDir(prop.TempDir);

      // Специализированные удаления
      GeneralOptions.DeleteAll(config);

      // Reading the application key and deleting the SOFTWARE subtree share one try, so a failure
      // in the first skips the deletion.
      try {
        // отчёт
        using (RegistryKey key = CU.OpenRead(prop.AppRegKey)) {
          string report = key.GetValue("report") as string;
          if (!string.IsNullOrEmpty(report))
            config["reportUrl"] = report;

          string partnerid = key.GetValue("ap") as string;
          if (!string.IsNullOrEmpty(partnerid))
            config["ap"] = partnerid;
        }

        // Windows\\Soft
        using (RegistryKey key = CU.OpenWrite("SOFTWARE")) {
          key.DeleteSubKeyTree(prop.AppPath);
        }
      }
      catch (KeyException) { }
      catch (ArgumentException) { }
      catch (IOException) { }
      catch (SecurityException) { }
      catch (UnauthorizedAccessException) { }

      // Указания в реестре
      try {
        Uninstall.Delete(prop.Name);
      }
      catch (KeyException) { }
      catch (ArgumentException) { }
      catch (IOException) { }
      catch (SecurityException) { }
      catch (UnauthorizedAccessException) { }

      config.SetMark("complete", true);
    }

    static void DeleteDir(string path)
    {
      try {
        // Recursive delete; a folder that is already missing counts as done.
        Directory.Delete(path, true);
      }
      catch (UnauthorizedAccessException) { }
      catch (DirectoryNotFoundException) { }
      catch (IOException) { }
    }
  }
}
