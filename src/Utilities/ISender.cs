using System.Net.Http;
using System.Threading.Tasks;

namespace Utilities
{
    /// <summary>
    /// Fills a request and takes its response, for Http.Send and Http.SendAsync.
    /// </summary>
    public interface ISender
    {
        void SetRequest(HttpRequestMessage req);

        Task GetResponse(HttpResponseMessage res);
    }
}
