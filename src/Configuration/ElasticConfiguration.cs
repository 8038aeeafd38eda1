using System;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration
{
    public class ElasticConfiguration : IElasticConfiguration
    {
        public string? ElasticSearchBaseUrl { get; set; }
        public string? ElasticSearchUsername { get; set; }
        public string? ElasticSearchPassword { get; set; }
        public string IndexFormat { get; set; } = "b3-default-{0:yyyy-MM}";
        public string DeadLetterIndexName { get; set; } = "b3-deadletter-{0:yyyy-MM}";

        public Uri GetConnectionUri()
        {
            // new Uri throws if ElasticSearchBaseUrl is null or not a valid absolute URI, so the
            // base URL must be set before this is called.
            Uri elasticUri = new Uri(ElasticSearchBaseUrl);

            // Port is always written out: an https URL with no port gives 443 here.
            string connectionString = $"{elasticUri.Host}:{elasticUri.Port}";

            if (!string.IsNullOrEmpty(elasticUri.PathAndQuery))
            {
                connectionString = connectionString + elasticUri.PathAndQuery;
            }

            if (!string.IsNullOrEmpty(ElasticSearchUsername))
            {
                // Username and password are percent-escaped so characters like ':' or '@' cannot
                // break the user-info part; a missing password becomes an empty string.
                connectionString = Uri.EscapeDataString(ElasticSearchUsername) + ":" + Uri.EscapeDataString(ElasticSearchPassword ?? "") + "@" + connectionString;
            }

            connectionString = elasticUri.Scheme + "://" + connectionString;

            return new Uri(connectionString);
        }
    }
}
