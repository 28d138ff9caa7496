/*
 * After a completed installation, records the main executable's file version in the configuration
 * and writes the uninstall entry under the product name. It then stores the partner id, unless
 * NoMIDEVIO is set, and the report URL under the current user's application key, which
 * UninstallTasks reads back.
 */
using System.Diagnostics;
using System.IO;
using System.Security;
using Microsoft.Win32;
using Utilities;
using Utilities.Registry;

namespace Core
{
  public class RegistrationWork : IWorkUnit
  {
    public void Run(Configuration config)
    {
      Properties prop = new Properties(config);

      if (prop.IsCompleted) {
        string mainexe = prop.InstallPath;
        var fv = FileVersionInfo.GetVersionInfo(mainexe);
        string version = fv.FileVersion;

        config["version"] = version;

        Uninstall regUn = new Uninstall() {
          Uninstaller = Path.Combine(config["dir.install"], prop.UninstallerFile),
          DisplayName = AppText.Text["display-name"],
          InstallLocation = prop.InstallDir,
          Publisher = config["publisher"],
          DisplayIcon = mainexe,
          AboutLink = config["urls.landing"],
          HelpLink = config["urls.delete"],
          Version = version,
        };
        regUn.Write(config["name"], RegistryView.Default);

        // Only this per-user key step ignores KeyException; failures in the uninstall entry write
        // above propagate.
        try {
          using (RegistryKey reg = CU.Create(prop.AppRegKey, RegistryView.Default)) {
            if (config.Contains("ap") && !prop.NoMIDEVIO)
              reg.SetValue("ap", config["ap"]);

            if (config.Contains("reportUrl"))
              reg.SetValue("report", config["reportUrl"]);
          }
        }
        catch (KeyException) { }
      }
    }
  }
}
