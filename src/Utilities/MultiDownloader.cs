using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Utilities
{
    /// <summary>
    /// Downloads a body into the stream from GetStream, resuming a broken transfer with a Range
    /// request from the bytes already written. A non-2xx or 204 response throws SendException.
    /// </summary>
    public abstract class MultiDownloader : ISender, IWriteProgress
    {
        /// <summary>
        /// The bytes of each chunk written and the whole length (0 when unknown).
        /// </summary>
        public event Action<int, long> Downloading;

        private long Total;
        private long Written;
        private Stream stream;

        public abstract void SetRequest(HttpRequestMessage req);

        public abstract Stream GetStream(HttpResponseMessage res);

        void ISender.SetRequest(HttpRequestMessage req)
        {
            SetRequest(req);
            if (Written > 0)
                req.Headers.Range = new RangeHeaderValue(Written, null);
        }

        /// <summary>
        /// Sends up to tries requests in all; the last failure is thrown.
        /// </summary>
        public async Task Download(int tries)
        {
            for (int i = 1; ; i++)
            {
                try
                {
                    await Http.SendAsync(this);
                    return;
                }
                catch (Exception ex) when (!(ex is SendException) && i < tries)
                {
                }
            }
        }

        public async Task GetResponse(HttpResponseMessage res)
        {
            if (!res.SuccessAndContent())
                throw new SendException(this, res);

            if (stream == null)
            {
                Total = res.Content.Headers.ContentLength ?? 0;
                stream = GetStream(res);
            }
            else if (res.StatusCode != HttpStatusCode.PartialContent)
            {
                // The server ignored the range and sends the whole body again.
                stream.SetLength(0);
                Written = 0;
            }

            await Http.CopyContentAsync(res.Content, stream, this);
        }

        public void ChunkWritten(int bytes)
        {
            Written += bytes;
            Downloading?.Invoke(bytes, Total);
        }
    }
}
