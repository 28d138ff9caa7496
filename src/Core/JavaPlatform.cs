/*
 * Installs the Java runtime as an optional framework and reports whether one is already present.
 * Run acts only when Properties reports IsCompleted and config.Mark accepts "framework"; it then
 * hands the download for the architecture given at construction to Utils.DownloadAndExecute with
 * the temp directory, a file name, a "/s" argument and admin rights. A SendException from that
 * call is caught and ignored, so Run returns normally. IsInstalled probes once and caches the
 * answer.
 */
using System;
using System.Diagnostics;
using System.IO;
using Utilities;

namespace Core
{
    public class JavaPlatform : IFramework, IWorkUnit
    {
        private const string url_x64 = "https://javadl.oracle.com/webapps/download/AutoDL?BundleId=244068_89d678f2be164786b292527658ca1605";
        private const string url_x86 = "https://javadl.oracle.com/webapps/download/AutoDL?BundleId=244066_89d678f2be164786b292527658ca1605";

        private readonly EArch arch;
        private bool? isInstalled;

        public string Text => "Java Runtime Environment";
        public bool IsInstalled => isInstalled ??= CheckJavaPlatform();

        public JavaPlatform(EArch a) => arch = a;

        public void Run(Configuration config)
        {
            // Java Platform 
            Properties prop = new Properties(config);
            if (prop.IsCompleted && config.Mark("framework"))
            {
                // Any architecture other than x86 selects the x64 download.
                Uri jre = new Uri(arch == EArch.x86 ? url_x86 : url_x64);
                try
                {
                    Utils.DownloadAndExecute (jre, prop.TempDir, "JavaRE.exe", "/s", asAdmin: true);
                }
                catch (SendException) { }
            }
        }

        private static bool CheckJavaPlatform()
        {
            try
            {
                // Any successful start of "java" counts as installed; the exit code and output are
                // never read, and the process object is released at once.
                Process.Start("java", "-version")?.Dispose();
                return true;
            }
            catch (FileNotFoundException) { }
            catch (System.ComponentModel.Win32Exception) { }
            return false;
        }

    }

}
