/*
 * Sends a plain GET to Url and records in IsOk whether the status was 2xx; it never throws for a
 * failed status and reads no body.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Utilities
{
    public class SimpleSender : ISender
    {
        public bool IsOk { get; private set; }
        public readonly Uri Url;

        public SimpleSender(Uri url)
        {
            Url = url;
        }

        public void SetRequest(HttpRequestMessage req)
        {
            req.Method = HttpMethod.Get;
            req.RequestUri = Url;
        }

        public Task GetResponse(HttpResponseMessage res)
        {
            IsOk = res.IsSuccessStatusCode;

            return Task.FromResult(IsOk);
        }
    }
}
