/*
 * Runs a local HTTP server for the tests on a free loopback port, handing each request to the
 * given handler in a background loop and then closing the response. Reply writes a status and a
 * body. The assembly-level attribute turns off parallel test runs.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Setup.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that plays the server: each request goes to the handler.
    /// </summary>
    sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public Server(Action<HttpListenerContext> handle)
        {
            // Binding a TcpListener to port 0 lets the system pick a free port, which is read and
            // released before HttpListener takes it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();

            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                // GetContext throws once Dispose closes the listener, which ends this background
                // task.
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    // A request whose handler throws is aborted rather than closed, which lets a
                    // test simulate a broken transfer.
                    try { handle(ctx); ctx.Response.Close(); }
                    catch (Exception) { ctx.Response.Abort(); }
                }
            });
        }

        public static void Reply(HttpListenerContext ctx, int status, byte[] body)
        {
            ctx.Response.StatusCode = status;
            // Setting ContentLength64 before writing sends the body with a fixed length instead of
            // chunked.
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        public static void Reply(HttpListenerContext ctx, int status, string body = "")
        {
            Reply(ctx, status, Encoding.UTF8.GetBytes(body));
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
