/*
 * Tests the general utilities. Http is checked against a local Server for bodies, status errors
 * and the file name taken from Content-Disposition. FileMultiDownloader is checked resuming a
 * transfer that breaks partway, and Browsers reading the installed and default browsers from
 * CurrentUser keys. Args is checked writing options into a command line that reads back into a
 * Configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Win32;
using Utilities;
using Xunit;

namespace Setup.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// Http is set up once, before any test of the class runs.
        /// </summary>
        static UtilitiesTests()
        {
            Core.Utils.InitHttp();
        }

        private static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public async Task Http_GivesBodies_StatusErrors_AndDownloadedFiles()
        {
            using (var server = new Server(ctx =>
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (path == "/named")
                    ctx.Response.AddHeader("Content-Disposition", "attachment; filename=\"app.bin\"");
                // The path chooses the status: /missing gives 404, /empty gives 204 and any other
                // path 200; every body is "body of" followed by the path.
                Server.Reply(ctx, path == "/missing" ? 404 : path == "/empty" ? 204 : 200, "body of " + path);
            }))
            {
                Assert.Equal("body of /text", Http.GetString(new Uri(server.Url + "text")));
                Assert.Equal("body of /text", await Http.GetStringAsync(new Uri(server.Url + "text")));

                // Both a 404 and a 204 throw a SendException carrying the response, so a success
                // status without content also counts as an error here.
                var notFound = await Assert.ThrowsAsync<SendException>(() => Http.GetStringAsync(new Uri(server.Url + "missing")));
                Assert.Equal(HttpStatusCode.NotFound, notFound.Response.StatusCode);
                var noContent = await Assert.ThrowsAsync<SendException>(() => Http.GetStringAsync(new Uri(server.Url + "empty")));
                Assert.Equal(HttpStatusCode.NoContent, noContent.Response.StatusCode);

                // SendGet reports the outcome as a bool instead of throwing.
                Assert.True(await Http.SendGet(new Uri(server.Url + "text")));
                Assert.False(await Http.SendGet(new Uri(server.Url + "missing")));

                string dir = TempDir();
                // The file is named from Content-Disposition when the header is present, and
                // otherwise gets the default name.
                string named = await Http.DownloadFile(new Uri(server.Url + "named"), dir, "default.bin");
                Assert.Equal(Path.Combine(dir, "app.bin"), named);
                Assert.Equal("body of /named", File.ReadAllText(named));
                string plain = await Http.DownloadFile(new Uri(server.Url + "plain"), dir, "default.bin");
                Assert.Equal(Path.Combine(dir, "default.bin"), plain);
            }
        }

        [Fact]
        public async Task MultiDownloader_ResumesABrokenTransfer_FromTheBytesWritten()
        {
            // 100000 bytes whose values cycle through 0 to 255, so a chunk written at the wrong
            // place would change the file.
            byte[] data = Enumerable.Range(0, 100_000).Select(i => (byte)i).ToArray();
            var resumedFrom = new List<int>();
            using (var server = new Server(ctx =>
            {
                string range = ctx.Request.Headers["Range"];
                if (range == null)
                {
                    // the first answer breaks after 40000 bytes of the whole length
                    ctx.Response.ContentLength64 = data.Length;
                    ctx.Response.OutputStream.Write(data, 0, 40_000);
                    ctx.Response.OutputStream.Flush();
                    throw new IOException("broken");
                }
                // Reads the start of an open-ended range such as bytes=40000- and answers 206 with
                // the rest of the data.
                int from = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                resumedFrom.Add(from);
                ctx.Response.AddHeader("Content-Range", $"bytes {from}-{data.Length - 1}/{data.Length}");
                Server.Reply(ctx, 206, data.Skip(from).ToArray());
            }))
            {
                string file = Path.Combine(TempDir(), "data.bin");
                var chunks = new List<int>();
                using (var downloader = new FileMultiDownloader(new Uri(server.Url), file))
                {
                    downloader.Downloading += (bytes, total) => { chunks.Add(bytes); Assert.Equal(data.Length, total); };
                    await downloader.Download(3);
                }

                Assert.Equal(data, File.ReadAllBytes(file));
                // Exactly one resumed request, starting past zero, shows the download continued
                // from the bytes already written. The reported chunk sizes must add up to the full
                // length, so no byte is counted twice.
                Assert.Single(resumedFrom);
                Assert.True(resumedFrom[0] > 0);
                Assert.Equal(data.Length, chunks.Sum());
            }
        }

        [Fact]
        public void Browsers_AreReadFromTheRegistry()
        {
            const string progId = "TestBrowserHTML";
            // Registers a browser the way the StartMenuInternet key lists one: the default value
            // as its name and its http association as the ProgId.
            using (RegistryKey app = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Clients\StartMenuInternet\TestBrowser.exe"))
            {
                app.SetValue("", "Test Browser");
                using (RegistryKey assoc = app.CreateSubKey(@"Capabilities\URLAssociations"))
                    assoc.SetValue("http", progId);
            }
            // Setting the user's http choice to the same ProgId makes this browser the default.
            using (RegistryKey choice = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\shell\Associations\URLAssociations\http\UserChoice"))
                choice.SetValue("ProgId", progId);

            Assert.Equal(progId, Browsers.Installed["Test Browser"]);
            Assert.Equal("Test Browser", Browsers.GetDefault());
        }

        [Fact]
        public void Args_ReadBackIntoAConfiguration()
        {
            var config = new Configuration();
            config["dir.install"] = @"C:\Program Files\Demo";
            var args = new Args();
            args.AppendKey("install");
            args.Append("pos", "120,80");
            args.Append(config, "dir.install");
            // A key that is absent from the configuration adds nothing to the arguments.
            args.Append(config, "absent");

            var read = new Configuration();
            // The arguments are prefixed with a quoted exe path, as in a full command line.
            Args.Read("\"C:\\Setup.exe\" " + args, read);

            // A bare key reads back as a set mark, and a value containing spaces survives the
            // quoting.
            Assert.True(read.Mark("install"));
            Assert.Equal("120,80", read["pos"]);
            Assert.Equal(@"C:\Program Files\Demo", read["dir.install"]);
            Assert.False(read.Contains("absent"));
        }
    }
}
