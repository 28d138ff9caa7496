/*
 * Fetches a response body as a string with a GET on Url; Data and ContentLength are set only for a
 * 2xx, non-204 response, otherwise SendException is thrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Utilities
{
    public class StringDownloader : ISender
    {
        public Uri Url { get; }
        public string Data { get; private set; }
        public long? ContentLength { get; private set; }

        public StringDownloader(Uri uri)
        {
            Url = uri;
        }

        public async Task GetResponse(HttpResponseMessage res)
        {
            if (res.SuccessAndContent())
            {
                ContentLength = res.Content.Headers.ContentLength;
                Data = await res.Content.ReadAsStringAsync();
            }
            else
                throw new SendException(this, res);
        }

        /// <summary>
        /// Virtual, so a subclass can replace the GET request while keeping GetResponse.
        /// </summary>
        public virtual void SetRequest(HttpRequestMessage req)
        {
            req.Method = HttpMethod.Get;
            req.RequestUri = Url;
        }
    }
}
