using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Nest;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.LogEntryTypes;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.Model;
using TELTATRO.ServiceInfrastructure.Logging;
using Xunit;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Tests
{
    public sealed class ElasticCommandLoggerTests : IDisposable
    {
        private readonly StandIn _standIn = new StandIn();

        public void Dispose()
        {
            _standIn.Dispose();
        }

        private ICommandLogger CreateLogger(LogSuffixType suffix = LogSuffixType.None)
        {
            return new ElasticCommandLogger("commands", _standIn.Configuration, suffix);
        }

        [Fact]
        public async Task LogCommand_CreatesTheIndexWithAliasAndMapping_AndAddsADocumentPerCall()
        {
            var logger = CreateLogger();

            await logger.LogCommand(new ServiceRequestLogEntry { Method = "GET", GeoLocation = new GeoLocation(52.37, 4.89) }, true);
            await logger.LogCommand(new ServiceRequestLogEntry { Method = "POST" }, true);

            var index = (await _standIn.Get("c_service-request-log-entry"))!["c_service-request-log-entry"]!;
            Assert.NotNull(index["aliases"]!["commands"]);
            var properties = index["mappings"]!["properties"]!;
            Assert.Equal("geo_point", (string?)properties["GeoLocation"]!["type"]);
            Assert.Equal("date", (string?)properties["Timestamp"]!["type"]);
            Assert.Equal("text", (string?)properties["Method"]!["type"]);

            var hits = (await _standIn.Get("commands/_search"))!["hits"]!["hits"]!.AsArray();
            Assert.Equal(new[] { "GET", "POST" }, hits.Select(h => (string?)h!["_source"]!["Method"]));
            Assert.NotEqual((string?)hits[0]!["_id"], (string?)hits[1]!["_id"]);
        }

        [Fact]
        public async Task LogCommand_AttachesTheAliasToAnIndexThatExistsWithoutIt()
        {
            await _standIn.Send(HttpMethod.Put, "c_service-request-log-entry", "{}");

            await CreateLogger().LogCommand(new ServiceRequestLogEntry { Method = "GET" }, true);

            var index = (await _standIn.Get("c_service-request-log-entry"))!["c_service-request-log-entry"]!;
            Assert.NotNull(index["aliases"]!["commands"]);
            Assert.Single((await _standIn.Get("commands/_search"))!["hits"]!["hits"]!.AsArray());
        }

        [Fact]
        public async Task LogCommand_WithYearAndMonth_SuffixesTheIndexName()
        {
            await CreateLogger(LogSuffixType.YearAndMonth).LogCommand(new MethodCall("PlaceOrder", new object[] { 42 }, DateTime.Now), true);

            var hit = (await _standIn.Get("commands/_search"))!["hits"]!["hits"]![0]!;
            Assert.Equal($"c_method-call_{DateTime.Now.Year}-{DateTime.Now.Month}", (string?)hit["_index"]);
            Assert.Equal("PlaceOrder", (string?)hit["_source"]!["MethodName"]);
        }

        [Fact]
        public async Task LogCommand_SwallowsAFailureUnlessAskedToThrow()
        {
            var logger = CreateLogger();

            await logger.LogCommand<ServiceRequestLogEntry>(null!);
            await Assert.ThrowsAsync<NullReferenceException>(() => logger.LogCommand<ServiceRequestLogEntry>(null!, true));
            _standIn.Dispose();
            await Assert.ThrowsAnyAsync<Exception>(() => logger.LogCommand(new ServiceRequestLogEntry(), true));
        }
    }
}
