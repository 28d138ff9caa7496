/*
 * Runs the installer's and uninstaller's jobs end to end against a local Server that serves a
 * configuration, a zip distributive and a report endpoint. Each test instance gets a fresh
 * temporary folder, used both as the install folder and as the folder of a fake Uninstall.exe.
 * Configure builds the configuration from a command line as the program would, and Install runs
 * the whole works list, with Finish recording the install report. ConfigStatus and DistrStatus let
 * a test switch the server to an error status partway through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Core;
using Microsoft.Win32;
using Utilities;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// The installer's and uninstaller's jobs, through the configuration and works list of the
    /// start, against a server on 127.0.0.1 and with a temporary folder as dir.install and as
    /// the running exe's folder.
    /// </summary>
    public class SetupTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder keeps test instances from sharing files; Dispose
        /// deletes it with its contents.
        /// </summary>
        private readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly Server server;
        private readonly List<string> Reports = new List<string>();
        /// <summary>
        /// Holds the query string of the last config request, which is checked against the ap
        /// argument.
        /// </summary>
        private string Query;
        private int ConfigStatus = 200;
        private int DistrStatus = 200;

        private string Exe => Path.Combine(Dir, "Uninstall.exe");
        private string Version => typeof(Args).Assembly.GetName().Version.ToString();

        public SetupTests()
        {
            Utils.InitHttp();
            // Windows always has it; GeneralOptionsSetter writes the desktop shortcut there
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            // The handler reads server to build URLs in its replies; that happens only when a
            // request arrives, after the constructor has assigned the field.
            server = new Server(ctx =>
            {
                switch (ctx.Request.Url.AbsolutePath)
                {
                    case "/config":
                        Query = ctx.Request.Url.Query;
                        // The reply holds nested objects and a null limit. The test expects them
                        // flattened into dotted keys, with the null left out, and the installer
                        // URL read back as urls.distr.
                        Server.Reply(ctx, ConfigStatus, "{ \"application\": { \"exe\": \"DemoApp.exe\" }, \"client\": { \"id\": \"c1\" }," +
                            $" \"limits\": {{ \"size\": 5, \"none\": null }}, \"urls\": {{ \"installer\": \"{server.Url}distr\" }}, \"reportUrl\": \"{server.Url}report\" }}");
                        break;
                    case "/distr":
                        ctx.Response.AddHeader("Content-Disposition", "attachment; filename=\"distr.zip\"");
                        Server.Reply(ctx, DistrStatus, Zip());
                        break;
                    case "/report":
                        // Records the method and body of each report, so tests can look for the
                        // expected PUT.
                        Reports.Add(ctx.Request.HttpMethod + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd());
                        Server.Reply(ctx, 200);
                        break;
                }
            });
        }

        /// <summary>
        /// The distributive: the main exe (an assembly, so that it has a version), the
        /// uninstaller, a folder and a file of the ignore list.
        /// </summary>
        private byte[] Zip()
        {
            // The archive must be disposed before ToArray, so that its central directory is
            // written to the stream.
            var mem = new MemoryStream();
            using (var zip = new ZipArchive(mem, ZipArchiveMode.Create))
            {
                // The test assembly's own file stands in as DemoApp.exe so that it carries a
                // version, which the registration test compares with Version.
                zip.CreateEntryFromFile(typeof(Args).Assembly.Location, "DemoApp.exe");
                foreach (string name in new[] { "Uninstall.exe", "data/readme.txt", "skip.txt" })
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(name);
            }
            return mem.ToArray();
        }

        private Configuration Configure()
        {
            // Quoted arguments follow the exe path, with the framework and menu options turned
            // off; the second argument gives the path of the running exe.
            return Program.Configure($"\"{Exe}\" /urls.config=\"{server.Url}config\" /dir.install=\"{Dir}\" /ap=\"77\"" +
                " /lang=\"en\" /framework=\"false\" /opt.menu=\"false\"", Exe);
        }

        private async Task<Configuration> Install()
        {
            Configuration config = Configure();
            var process = new WorkProcess(Program.Works());
            Exception error = null;
            // as InstallPage does at the end
            process.Finish += () => GlobalParams.SetInstallReport(config.Mark("complete"));
            // Any error is kept and fails the Assert after Start.
            process.Error += ex => { error = ex; return true; };
            await process.Start(config);

            Assert.Null(error);
            return config;
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(Dir, true);
        }

        [Fact]
        public void Configuration_ComesFromTheServer()
        {
            Configuration config = Configure();
            Report before = GlobalParams.Report;
            // Works()[0] is the configuration step; running it alone fetches the server's JSON
            // into the configuration and replaces GlobalParams.Report.
            Program.Works()[0].Unit.Run(config);

            Assert.Equal("?ap=77", Query);
            Assert.Equal("DemoApp.exe", config["exe"]);
            Assert.Equal("c1", config["id"]);
            Assert.Equal("5", config["limits.size"]);
            Assert.False(config.Contains("limits.none"));
            Assert.Equal(server.Url + "distr", config["urls.distr"]);
            Assert.NotSame(before, GlobalParams.Report);

            // A 500 from the server becomes a WorkException with the connect error header and the
            // status code as its message.
            ConfigStatus = 500;
            var ex = Assert.Throws<WorkException>(() => Program.Works()[0].Unit.Run(Configure()));
            Assert.Equal(AppText.Text["err.connect"], ex.Header);
            Assert.Equal("500", ex.Message);
        }

        [Fact]
        public void Distributive_IsDownloadedAndUnpacked()
        {
            Configuration config = Configure();
            config["urls.distr"] = server.Url + "distr";
            // skip.txt is passed as the ignore list, so it is left out of the unpacking while the
            // rest of the zip lands in Dir.
            var work = new InstallWork(new[] { "skip.txt" });
            double progress = 0;
            work.ProgressChanged += p => progress = p;
            work.Run(config);

            Assert.Equal("data/readme.txt", File.ReadAllText(Path.Combine(Dir, "data", "readme.txt")));
            Assert.True(File.Exists(Path.Combine(Dir, "DemoApp.exe")));
            Assert.False(File.Exists(Path.Combine(Dir, "skip.txt")));
            // Progress must end at 1, to six decimal places.
            Assert.Equal(1, progress, 6);
            Assert.True(config.Mark("complete"));

            DistrStatus = 404;
            // This is a new InstallWork with no ignore list; the 404 download becomes a
            // WorkException with the download header.
            var ex = Assert.Throws<WorkException>(() => new InstallWork().Run(config));
            Assert.Equal(AppText.Text["err.download"], ex.Header);
            Assert.Equal("404", ex.Message);
        }

        [Fact]
        public async Task Registration_WritesTheUninstallEntryAndTheAppKey()
        {
            await Install();

            // The entry is named after the exe without its extension and sits under CurrentUser.
            using (RegistryKey un = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DemoApp"))
            {
                Assert.Equal(Exe, un.GetValue("UninstallString"));
                Assert.Equal(Dir, un.GetValue("InstallLocation"));
                Assert.Equal(Version, un.GetValue("DisplayVersion"));
            }
            // The app key keeps the ap argument and the report URL, which the uninstall test later
            // reads back.
            using (RegistryKey app = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Demo Publisher\DemoApp"))
            {
                Assert.Equal("77", app.GetValue("ap"));
                Assert.Equal(server.Url + "report", app.GetValue("report"));
            }
        }

        [Fact]
        public void Shortcut_IsMadeOnlyWhenMarked_AndDeleted()
        {
            Configuration config = Configure();
            // Setting complete directly skips the install, so opt.desktop alone decides whether
            // the shortcut is written.
            config.SetMark("complete", true);
            config.SetMark("opt.desktop", false);
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "DemoApp.lnk");
            File.Delete(path);

            new GeneralOptionsSetter().Run(config);
            Assert.False(File.Exists(path));

            config.SetMark("opt.desktop", true);
            new GeneralOptionsSetter().Run(config);
            byte[] lnk = File.ReadAllBytes(path);
            // The file starts with the header size 0x4C, followed by the shell link class id.
            Assert.Equal(0x4C, BitConverter.ToInt32(lnk, 0));
            Assert.Equal(new Guid("00021401-0000-0000-C000-000000000046"), new Guid(lnk.Skip(4).Take(16).ToArray()));
            // LinkInfo follows the header; its LocalBasePath is the target
            int start = 0x4C + BitConverter.ToInt32(lnk, 0x4C + 16);
            string target = Encoding.Default.GetString(lnk, start, Array.IndexOf(lnk, (byte)0, start) - start);
            Assert.Equal(new Properties(config).InstallPath, target);

            GeneralOptions.DeleteAll(config);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public async Task Report_IsSentAtTheEnd()
        {
            Configuration config = await Install();
            // PostProcess sends the report, which the server records as a PUT carrying the
            // installed flag.
            GlobalParams.PostProcess.Run(config);

            Assert.Contains("PUT {\"application:installed\":true}", Reports);

            // a failed step stops the list and reaches the caller
            var post = new WorkList(new IWorkUnit[] { new ActionUnit(c => throw new IOException("disk")), new ActionUnit(c => c["after"] = "yes") });
            // WorkList lets the exception reach the caller and stops before the second action.
            Assert.Throws<IOException>(() => post.Run(config));
            Assert.Null(config["after"]);
        }

        [Fact]
        public async Task Uninstall_RemovesFilesAndKeys_AndReadsTheReportBack()
        {
            await Install();
            // the uninstaller is started with no arguments
            Configuration config = Program.Configure($"\"{Exe}\"", Exe);
            var process = new WorkProcess(new[] { new ProcessUnit(new ActionUnit(UninstallTasks.Uninstalling)) });
            await process.Start(config);

            // Only the running exe is left in Dir; all other unpacked files and folders are gone.
            Assert.Equal(new[] { Exe }, Directory.GetFileSystemEntries(Dir));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Demo Publisher\DemoApp"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DemoApp"));
            Assert.Equal(server.Url + "report", config["reportUrl"]);
            Assert.Equal("77", config["ap"]);
            Assert.True(config.Mark("complete"));
        }
    }
}
