using System;
using System.IO;
using Utilities;
using Utilities.Registry;

namespace Core
{
  /// <summary>
  /// Свойства установки, вычисляемые по конфигурации
  /// </summary>
  public class Properties
  {
    readonly Configuration Config;

    public Properties(Configuration config)
    {
      Config = config;
    }

    /// <summary>
    /// Установка (или удаление) завершена
    /// </summary>
    public bool IsCompleted => Config.Mark("complete");
    /// <summary>
    /// Не обращаться к серверу конфигурации и не сохранять партнёра
    /// </summary>
    public bool NoMIDEVIO => Config.Mark("nomidevio");

    public string Name => Config["name"];
    public string InstallDir => Config["dir.install"];
    public string InstallPath => Path.Combine(InstallDir, Config["exe"]);
    public string ShortcutName => Name + ".lnk";
    public string UninstallerFile => Config["uninstaller"];

    /// <summary>
    /// Издатель\имя, раздел приложения под SOFTWARE и имя его каталогов данных
    /// </summary>
    public string AppPath => Helpers.Combine(Config["publisher"], Name);
    public string AppRegKey => Helpers.Combine("SOFTWARE", AppPath);

    /// <summary>
    /// Запущенный файл установщика; его кладёт в конфигурацию запуск программы
    /// </summary>
    public string CurrentExe => Config["currentExe"];
    public string CurrentDir => Path.GetDirectoryName(CurrentExe);

    public string AppDataDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppPath);
    public string AppDataLocalDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppPath);
    public string TempDir => Path.Combine(Path.GetTempPath(), Name);
  }
}
