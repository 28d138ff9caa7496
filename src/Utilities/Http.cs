/*
 * Wraps one shared HttpClient so that ISender objects build their own request and read the
 * response. Init must run before any send, since it creates Client. The helpers build on the two
 * send methods for GET checks, string fetches and file downloads through FileMultiDownloader.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Utilities
{
    public static class Http
    {
        public static HttpClient Client { get; private set; }


        /// <summary>
        /// Creates the client only on the first call, but adds the User-Agent header and sets the
        /// process-wide ServicePointManager protocol on every call.
        /// </summary>
        public static void Init(string userAgent, SecurityProtocolType protocol = SecurityProtocolType.Tls12)
        {
            if (Client == null)
                Client = new HttpClient();

            Client.DefaultRequestHeaders.Add("User-Agent", userAgent);
            ServicePointManager.SecurityProtocol = protocol;
        }


        public static async Task SendAsync(ISender sender)
        {
            var req = new HttpRequestMessage();
            sender.SetRequest(req);

            // The response is disposed after GetResponse, so senders must consume the content
            // inside it. The body is read as it arrives, so a download can report and resume it.
            using (HttpResponseMessage res = await Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
            {
                await sender.GetResponse(res);
            }
        }


        public static void Send(ISender sender)
        {
            var req = new HttpRequestMessage();
            sender.SetRequest(req);

            // Blocks on Result and Wait; without ResponseHeadersRead the whole body is buffered
            // before GetResponse runs.
            using (HttpResponseMessage res = Client.SendAsync(req).Result)
            {
                sender.GetResponse(res).Wait();
            }
        }


        /// <summary>
        /// Returns false on a non-success status instead of throwing, since SimpleSender only
        /// records IsSuccessStatusCode.
        /// </summary>
        public static async Task<bool> SendGet(Uri uri)
        {
            SimpleSender s = new SimpleSender(uri);
            await SendAsync(s);

            return s.IsOk;
        }


        public static async Task<string> GetStringAsync(Uri uri)
        {
            StringDownloader s = new StringDownloader(uri);
            await SendAsync(s);

            return s.Data;
        }


        public static string GetString(Uri uri)
        {
            StringDownloader s = new StringDownloader(uri);
            Send(s);

            return s.Data;
        }



        public static async Task<string> DownloadFile(Uri url, string filePath)
        {
            // FilePath is read before the downloader is disposed at the end of the using block.
            using (FileMultiDownloader downloader = new FileMultiDownloader(url, filePath))
            {
                await downloader.Download(10);
                return downloader.FilePath;
            }
        }

        public static async Task<string> DownloadFile(Uri url, string dir, string defaultName)
        {
            using (FileMultiDownloader downloader = new FileMultiDownloader(url, dir, defaultName))
            {
                await downloader.Download(10);
                return downloader.FilePath;
            }
        }


        /// <summary>
        /// True for 2xx other than 204: 200 and 206 pass, 204 and 404 fail.
        /// </summary>
        public static bool SuccessAndContent(this HttpResponseMessage res)
        {
            return res.IsSuccessStatusCode && res.StatusCode != HttpStatusCode.NoContent;
        }


        public static async Task CopyContentAsync(HttpContent content, System.IO.Stream dst, IWriteProgress progress)
        {
            // Without a progress sink the content is copied in one call; otherwise the raw stream
            // goes through a BufferWriter created with 8192 that reports to progress.
            if (progress == null)
            {
                await content.CopyToAsync(dst);
            }
            else
            {
                var src = await content.ReadAsStreamAsync();
                BufferWriter buffer = new BufferWriter(8192);
                await buffer.CopyAsync(src, dst, progress);
            }
        }


        public static string GetFileNameFromHeaders(HttpResponseMessage res)
        {
            // The extended filename* value is preferred over plain FileName; both are null when
            // there is no Content-Disposition header.
            string fileName = res.Content.Headers.ContentDisposition?.FileNameStar;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = res.Content.Headers.ContentDisposition?.FileName;
            }

            //нестандартная практика: имена файлов обычно в кавычках
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // Strips one pair of surrounding quotes, so a quoted setup.exe becomes
                    // setup.exe; a name that is a single quote mark passes both tests,
                    // Substring(1, -1) throws, and null is returned.
                    if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                    {
                        fileName = fileName.Substring(1, fileName.Length - 2);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    return null;
                }

            }

            return fileName;
        }
    }
}
