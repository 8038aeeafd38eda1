using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.Model;
using TELTATRO.ServiceInfrastructure.Logging;
using TELTATRO.ServiceInfrastructure.Logging.LogEntryTypes;
using Xunit;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Tests
{
    public sealed class ElasticEventLoggerTests : IDisposable
    {
        private readonly StandIn _standIn = new StandIn();

        public void Dispose()
        {
            _standIn.Dispose();
        }

        [Fact]
        public async Task Events_ArriveInTheConfiguredIndex_WithTheirFields_AndTheTemplateIsRegistered()
        {
            var configuration = _standIn.Configuration;
            configuration.IndexFormat = "events-{0:yyyy-MM}";
            IEventLogger logger = new ElasticEventLogger(configuration);

            logger.AddToSystemLog(new ObjectEventLog { AssociatedObject = new MethodCall("PlaceOrder", new object[] { 42 }, DateTime.Now) });
            logger.AddToSystemLog(new TraceEventLog { LogMessage = "Order shipped", Tags = new[] { "orders" } });
            logger.AddToSystemLog("Cache warmed", new[] { "cache" });
            logger.AddToErrorLog(new InvalidOperationException("Payment refused"), "Payment failed", "Retry later");

            // The sink sends its batch every two seconds.
            var index = "events-" + DateTimeOffset.Now.ToString("yyyy-MM");
            var hits = new JsonArray();
            for (var waited = Stopwatch.StartNew(); hits.Count < 4 && waited.Elapsed < TimeSpan.FromSeconds(20); await Task.Delay(200))
            {
                hits = (await _standIn.Get(index + "/_search"))?["hits"]!["hits"]!.AsArray() ?? hits;
            }

            var sources = hits.Select(h => h!["_source"]!).ToList();
            Assert.Equal(4, sources.Count);
            Assert.Equal("MethodCall", (string?)sources[0]["fields"]!["Name"]);
            Assert.Equal("PlaceOrder", (string?)sources[0]["fields"]!["AssociatedObject"]!["MethodName"]);
            Assert.Equal("Order shipped", (string?)sources[1]["fields"]!["LogMessage"]);
            Assert.Equal("orders", (string?)sources[1]["fields"]!["Tags"]![0]);
            Assert.Equal("Cache warmed", (string?)sources[2]["fields"]!["TraceMessage"]);
            Assert.Equal("cache", (string?)sources[2]["fields"]!["Tags"]![0]);
            Assert.Equal("Error", (string?)sources[3]["level"]);
            Assert.Equal("Payment refused", (string?)sources[3]["exceptions"]![0]!["Message"]);
            Assert.Equal("Payment failed", (string?)sources[3]["fields"]!["FriendlyErrorDescription"]);
            Assert.Equal("Retry later", (string?)sources[3]["fields"]!["SuggestedAction"]);

            var template = await _standIn.Send(HttpMethod.Head, "_template/serilog-events-template");
            Assert.Equal(HttpStatusCode.OK, template.StatusCode);
        }
    }
}
