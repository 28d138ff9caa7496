/*
 * Download target that writes the response body to a file. The path is either fixed at
 * construction or, in the folder form, decided from the first response that reaches GetStream. The
 * file stream stays open until Dispose.
 */
using System;
using System.IO;
using System.Net.Http;

namespace Utilities
{
    /// <summary>
    /// Downloads into a file: the given path, or the name from the response headers (else the
    /// default name) in the given folder.
    /// </summary>
    public class FileMultiDownloader : MultiDownloader, IDisposable
    {
        public string FilePath { get; private set; }

        private readonly Uri Url;
        private readonly string Dir;
        private readonly string DefaultName;
        private FileStream File;

        public FileMultiDownloader(Uri url, string filePath)
        {
            Url = url;
            FilePath = filePath;
        }

        public FileMultiDownloader(Uri url, string dir, string defaultName)
        {
            Url = url;
            Dir = dir;
            DefaultName = defaultName;
        }

        public override void SetRequest(HttpRequestMessage req)
        {
            req.Method = HttpMethod.Get;
            req.RequestUri = Url;
        }

        public override Stream GetStream(HttpResponseMessage res)
        {
            if (FilePath == null)
            {
                string name = Http.GetFileNameFromHeaders(res);
                // Path.GetFileName drops any folders from the header name, e.g. "a/b/setup.exe"
                // becomes setup.exe inside Dir.
                FilePath = Path.Combine(Dir, string.IsNullOrEmpty(name) ? DefaultName : Path.GetFileName(name));
            }

            // GetFullPath lets a bare file name work, since its directory part would otherwise be
            // empty.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            // FileMode.Create overwrites an existing file from the start.
            File = new FileStream(FilePath, FileMode.Create);
            return File;
        }

        public void Dispose()
        {
            File?.Dispose();
        }
    }
}
