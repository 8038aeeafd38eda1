/*
 * Builds NEST connection settings from the configuration, adding basic authentication only when a
 * username is set. Property names are kept exactly as declared, not camel-cased.
 */
using Nest;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration
{
    public static class ElasticConnectionFactory
    {
        public static ConnectionSettings GetDefaultConnectionSettings(ElasticConfiguration configuration)
        {
            if (string.IsNullOrEmpty(configuration.ElasticSearchUsername))
            {
                return new ConnectionSettings(configuration.GetConnectionUri())
                    .DefaultFieldNameInferrer(p => p);
            }

            return new ConnectionSettings(configuration.GetConnectionUri())
                .BasicAuthentication(configuration.ElasticSearchUsername, configuration.ElasticSearchPassword)
                .DefaultFieldNameInferrer(p => p);

        }
    }
}
