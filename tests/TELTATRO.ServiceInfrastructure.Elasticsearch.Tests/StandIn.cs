using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ElasticsearchStandIn;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Tests
{
    /// <summary>
    /// The Elasticsearch stand-in from stubs/, started in-process on a free loopback port.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly ElasticsearchServer _server;
        private readonly string _url;

        public StandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _server = new ElasticsearchServer(_url);
        }

        public ElasticConfiguration Configuration => new ElasticConfiguration { ElasticSearchBaseUrl = _url };

        public Task<HttpResponseMessage> Send(HttpMethod method, string path, string? body = null)
        {
            return Http.SendAsync(new HttpRequestMessage(method, _url + path)
            {
                Content = body == null ? null : new StringContent(body)
            });
        }

        // The answer's JSON, or null when the stand-in answers with an error.
        public async Task<JsonNode?> Get(string path)
        {
            var response = await Send(HttpMethod.Get, path);
            return response.IsSuccessStatusCode ? JsonNode.Parse(await response.Content.ReadAsStringAsync()) : null;
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
