/*
 * Collects named JSON values and, when run, sends them as one HTTP PUT to the URL given at
 * construction. Run calls Http.Send only when at least one entry exists; SetRequest fills the
 * request with a UTF-8 JSON body built from the dictionary, and GetResponse ignores the reply.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Utilities;
using Utilities.JSon;

namespace Core
{
    public class Report : IWorkUnit, ISender
    {
        private readonly Uri Url;
        private readonly Dictionary<string, Value> Data = new Dictionary<string, Value>();

        public Report(Uri url)
        {
            Url = url;
        }

        /// <summary>
        /// A repeated name overwrites the earlier value.
        /// </summary>
        public void Set(string name, Value value) => Data[name] = value;

        public void Run(Configuration config)
        {
            // A failed send that raises AggregateException is discarded and Run returns normally.
            try
            {
                if (Data.Count > 0)
                {
                    Http.Send(this);
                }
            }
            catch (AggregateException) { }
        }

        public Task GetResponse(HttpResponseMessage res)
        {
            return Task.FromResult(true);
        }

        public void SetRequest(HttpRequestMessage req)
        {
            req.RequestUri = Url;
            req.Method = HttpMethod.Put;
            var json = new Value(Data);
            req.Content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
        }
        
    }
}
