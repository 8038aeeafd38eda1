/*
 * Contract for Elasticsearch connection settings, index-name formats and the combined connection
 * URI.
 */
using System;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration
{
    public interface IElasticConfiguration
    {
        string? ElasticSearchBaseUrl { get; set; }
        string? ElasticSearchUsername { get; set; }
        string? ElasticSearchPassword { get; set; }
        string IndexFormat { get; set; }
        string DeadLetterIndexName { get; set; }
        Uri GetConnectionUri();
    }
}
