/*
 * Base for senders that copy a successful response body into a stream the subclass supplies from
 * GetStream; a non-2xx or 204 response throws SendException. ContentLength is null when the header
 * is absent.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Utilities
{
    public abstract class SingleDownloader : ISender
    {
        public long? ContentLength { get; private set; }

        public async Task GetResponse(HttpResponseMessage res)
        {
            if (res.SuccessAndContent())
            {
                ContentLength = res.Content.Headers.ContentLength;
                var dst = GetStream(res);

                await res.Content.CopyToAsync(dst);
            }
            else
                throw new SendException(this, res);
        }



        public abstract void SetRequest(HttpRequestMessage req);

        public abstract System.IO.Stream GetStream(HttpResponseMessage res);
    }
}
