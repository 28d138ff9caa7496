/*
 * Raised by the downloaders for a failed or empty response; its message is the status code name,
 * such as NotFound.
 */
using System;
using System.Net.Http;

namespace Utilities
{
    public class SendException : Exception
    {
        public object Sender { get; }
        public HttpResponseMessage Response { get; }


        public SendException(object sender, HttpResponseMessage res)
            : base(res.StatusCode.ToString())
        {
            Sender = sender;
            Response = res;
        }
    }
}
