/*
 * Checks the registry for an installed Visual C++ runtime of version 12 or 14. After a completed
 * installation, it downloads and quietly runs the matching redistributable. IsInstalled reads the
 * registry once and caches the answer. It also sets needUpdate, which Run uses to add /repair, so
 * that flag stays false unless IsInstalled was read first.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Utilities;
using Utilities.Registry;

namespace Core
{
  public class MSVCRedistr : IFramework, IWorkUnit
  {
    /// <summary>
    /// Текст описания компонента
    /// </summary>
    public string Text
    {
      get { return "Microsoft Visual C++ Redistributable for Visual Studio"; }
    }

    /// <summary>
    /// Компонент установлен
    /// </summary>
    public bool IsInstalled
    {
      get
      {
        if (!isInstalled.HasValue) {
          needUpdate = ReadVCRedistVersion(out Version vcVersion);
          // Installed only when the entry exists with Installed = 1 and reports at least the
          // required version; a found 14.38.33135.0 meets 14.38.33135.
          isInstalled = needUpdate && version <= vcVersion;
        }
        return isInstalled.Value;
      }
    }

    #region VCRedist

    public enum EVer { v12, v14 } //-V3011
    const string url12 = "https://downloads.example/storage/vs/2013/vcredist2013_x86.exe";
    const string url14_x86 = "https://downloads.example/storage/vs/VC_redist.x86.exe";
    const string url14_amd64 = "https://downloads.example/storage/vs/VC_redist.x64.exe";

    readonly string versionStr;
    readonly string arch;
    readonly Version version;
    readonly string url;
    bool needUpdate;
    bool? isInstalled = null;

    static Version Ver12 = new Version(12, 0, 40664);
    static Version Ver14 = new Version(14, 38, 33135);

    public MSVCRedistr(EVer ver, EArch a)
    {
      versionStr = ver == EVer.v12 ? "12.0" : "14.0";
      version = ver == EVer.v12 ? Ver12 : Ver14;
      // Version 12 always uses lower-case x86; version 14 picks X86 or X64 from the architecture.
      arch = ver == EVer.v12 ? "x86" : a == EArch.x86 ? "X86" : "X64";
      url = ver == EVer.v12 ? url12 : a == EArch.x86 ? url14_x86 : url14_amd64;
    }

    public void Run(Configuration config)
    {
      Properties prop = new Properties(config);
      if (prop.IsCompleted && config.Mark("framework")) {
        string args = "/quiet /norestart";
        // needUpdate is true whenever the runtime entry was found, whatever its version.
        if (needUpdate) args += " /repair";

        Uri uri = new Uri(url);
        try {
          // A SendException from the download is swallowed, so a failed fetch lets Run return
          // normally.
          Utils.DownloadAndExecute(uri, prop.TempDir, "vcredist.exe", args, true);
        }
        catch (SendException) { }
      }
    }

    bool ReadVCRedistVersion(out Version version)
    {
      string path = Helpers.Combine("SOFTWARE", "Microsoft\\VisualStudio", versionStr, "VC\\Runtimes", arch);

      try {
        // Both architectures are read from the 32-bit registry view; a missing key or denied
        // access falls through to the not-found result.
        using (RegistryKey key = LM.OpenRead(path, RegistryView.Registry32)) {
          int installed = Helpers.ReadInt(key, "Installed", 0);
          if (installed == 1) {
            int maj = Helpers.ReadInt(key, "Major", 0);
            int min = Helpers.ReadInt(key, "Minor", 0);
            int bld = Helpers.ReadInt(key, "Bld", 0);
            int rbld = Helpers.ReadInt(key, "Rbld", 0);
            version = new Version(maj, min, bld, rbld);

            return true;
          }
        }
      }
      catch (KeyException) { } //-V3022
      catch (System.Security.SecurityException) { }
      catch (UnauthorizedAccessException) { }
      catch (IOException) { }

      version = null;
      return false;
    }
    #endregion VCRedist
  }
}
