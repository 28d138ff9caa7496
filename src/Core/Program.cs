/*
 * Entry point that builds the configuration from embedded settings and the command line, then
 * allows only one running instance. It opens the uninstall pages or the install page depending on
 * the executable's file name. Post-processing runs with the same configuration after the window
 * loop ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using Album;
using Core.Installer;
using Core.Uninstaller;
using Utilities;
using Utilities.JSon;

namespace Core
{
  /// <summary>
  /// Запуск установщика (или деинсталлятора)
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// Ключи параметров установки, которые передаются при перезапуске от имени администратора
    /// </summary>
    public static readonly string[] Options = { "opt.desktop", "opt.menu", "opt.startup", "nomidevio" };

    [STAThread]
    public static void Main()
    {
      string exe = Assembly.GetExecutingAssembly().Location;
      Configuration config = Configure(Environment.CommandLine, exe);

      // A callback that activates the window on the UI thread is handed over; when Startup returns
      // false, the program exits without showing anything.
      using (var single = new SingleInstance(config["name"])) {
        var app = new Application();
        var wnd = new AlbumWindow { Title = AppText.Text["display-name"] };
        if (!single.Startup(() => app.Dispatcher.BeginInvoke(new Action(() => wnd.Activate()))))
          return;

        // An optional "pos" value "x,y" in invariant culture places the window, e.g. "100.5,200"
        // gives Left 100.5, Top 200; any other shape keeps it centered.
        string[] pos = config["pos"]?.Split(',');
        if (pos?.Length == 2) {
          wnd.WindowStartupLocation = WindowStartupLocation.Manual;
          wnd.Left = double.Parse(pos[0], CultureInfo.InvariantCulture);
          wnd.Top = double.Parse(pos[1], CultureInfo.InvariantCulture);
        }

        app.Startup += (s, e) => {
          wnd.Show();
          // The uninstaller is this same executable, run under the file name held in the
          // "uninstaller" setting; the names are compared without case.
          if (string.Equals(Path.GetFileName(exe), config["uninstaller"], StringComparison.OrdinalIgnoreCase)) {
            UninstallApp.Config = config;
            UninstallApp.Start(wnd);
          }
          else {
            InstallPage.Config = config;
            InstallPage.Works = Works();
            wnd.Open(new InstallPage(Options));
          }
        };
        app.Run();

        // отчёт и прочая постобработка
        GlobalParams.PostProcess.Run(config);
      }
    }

    /// <summary>
    /// Конфигурация из настроек, затем из командной строки
    /// </summary>
    public static Configuration Configure(string commandLine, string currentExe)
    {
      var config = new Configuration();
      // Settings go in first, with top-level keys unprefixed, so command-line values read next
      // overwrite them.
      Utils.AddToConfigJsonObject(Value.Parse(Utils.ReadResource("Settings.json")), "", config, true);
      Args.Read(commandLine, config);

      config["dir.install"] = Environment.ExpandEnvironmentVariables(config["dir.install"]);
      config["currentExe"] = currentExe;

      // Without a lang option, the UI culture's two-letter code is tried; SetLang falls back to
      // English, and the code actually chosen is written back.
      AppText.SetLang(config["lang"] ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
      config["lang"] = AppText.CurrentLang;
      return config;
    }

    /// <summary>
    /// Работы установки, затем недостающие среды выполнения
    /// </summary>
    public static List<ProcessUnit> Works()
    {
      // Volumes weight the progress bar: with no missing frameworks the total is 13, so
      // InstallWork fills 10/13 of it.
      var works = new List<ProcessUnit> {
        new ProcessUnit(new GetConfigWork(), 1, "pr.config"),
        new ProcessUnit(new InstallWork(), 10),
        new ProcessUnit(new RegistrationWork(), 1, "pr.register"),
        new ProcessUnit(new GeneralOptionsSetter(), 1, "pr.options")
      };

      EArch arch = Environment.Is64BitOperatingSystem ? EArch.x64 : EArch.x86;
      // A framework is added after the install steps only when it reports itself missing, weighing
      // 3; each one is cast to IWorkUnit.
      foreach (IFramework fw in new IFramework[] { new MSVCRedistr(MSVCRedistr.EVer.v14, arch), new JavaPlatform(arch) }) {
        if (!fw.IsInstalled)
          works.Add(new ProcessUnit((IWorkUnit)fw, 3, "pr.framework"));
      }
      return works;
    }
  }
}
