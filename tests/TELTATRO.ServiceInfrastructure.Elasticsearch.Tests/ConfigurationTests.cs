using Elasticsearch.Net;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration;
using Xunit;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Tests
{
    public class ConfigurationTests
    {
        [Theory]
        [InlineData(null, "https://es.example.com:9243/logs")]
        [InlineData("elastic", "https://elastic:secret@es.example.com:9243/logs")]
        [InlineData("a@b:c/", "https://a%40b%3Ac%2F:secret@es.example.com:9243/logs")]
        public void GetConnectionUri_KeepsTheAddressAndEmbedsCredentialsOnlyWithAUsername(string? username, string expected)
        {
            var configuration = new ElasticConfiguration
            {
                ElasticSearchBaseUrl = "https://es.example.com:9243/logs",
                ElasticSearchUsername = username,
                ElasticSearchPassword = "secret"
            };

            Assert.Equal(expected, configuration.GetConnectionUri().AbsoluteUri);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("elastic")]
        public void GetDefaultConnectionSettings_SetsBasicAuthenticationOnlyWithAUsername(string? username)
        {
            IConnectionConfigurationValues settings = ElasticConnectionFactory.GetDefaultConnectionSettings(new ElasticConfiguration
            {
                ElasticSearchBaseUrl = "http://127.0.0.1:9200",
                ElasticSearchUsername = username,
                ElasticSearchPassword = "secret"
            });

            Assert.Equal(username, settings.BasicAuthenticationCredentials?.Username);
        }
    }
}
