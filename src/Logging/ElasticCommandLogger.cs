/*
 * Writes each command object as a document in its own per-type Elasticsearch index. It creates
 * that index on first use, with an alias shared by every command logger in the group. Each call
 * builds a fresh client, ensures the index and alias exist, then indexes the object under a new
 * GUID id. Failures are swallowed unless the caller asks for them to be rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.Model;
using TELTATRO.ServiceInfrastructure.Logging;
using Elasticsearch.Net;
using Humanizer;
using Nest;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Logging
{
    public class ElasticCommandLogger : ICommandLogger
    {
        private readonly ConnectionSettings _elasticConnectionSettings;
        /// <summary>
        /// Alias attached to every index this logger creates, so a group's command indexes can be
        /// queried together.
        /// </summary>
        private readonly string _groupNameAlias;
        private readonly LogSuffixType _logSuffixType;

        public ElasticCommandLogger(string groupNameAlias, ElasticConfiguration elasticConfiguration,
            LogSuffixType logSuffixType)
        {
            _groupNameAlias = groupNameAlias;
            _logSuffixType = logSuffixType;
            _elasticConnectionSettings = ElasticConnectionFactory.GetDefaultConnectionSettings(elasticConfiguration);
        }

        public async Task LogCommand<TCommand>(TCommand commandObject, bool throwExceptionOnFailure = false) where TCommand : class
        {
            try
            {
                var client = new ElasticClient(_elasticConnectionSettings);
                var cmdType = commandObject.GetType();
                // The name comes from the runtime type, for example CreateOrder gives
                // "c_create-order", with "_<year>-<month>" added under YearAndMonth.
                var indexName = "c_" + cmdType.Name.Underscore().Dasherize() + _logSuffixType.GetSuffixString();

                ExistsResponse? indexExistsResp = null;

                //Check if index exists
                try
                {
                    // Any exception from the existence check leaves the response null, and the
                    // next step then treats the index as missing.
                    indexExistsResp = await client.Indices.ExistsAsync(new IndexExistsRequest(Indices.Parse(indexName)));
                }
                catch { }

                //If index doesn't exist create it
                if (indexExistsResp == null || !indexExistsResp.Exists)
                {
                    // The mapping comes from the generic TCommand, while the index name comes from
                    // the runtime type. The two differ when a derived object is passed through a
                    // base-typed parameter.
                    await client.Indices.CreateAsync(indexName, index => index
                        .Index(indexName)
                        .Aliases(a => a.Alias(_groupNameAlias))
                        .Map<TCommand>(m => m.AutoMap())
                        .RequestConfiguration(r => r.ThrowExceptions(throwExceptionOnFailure)));
                }

                //Check if alias exists
                var aliasRequest = new AliasExistsRequest(Indices.Index(indexName), _groupNameAlias);

                //If alias doesn't exists create it
                if (!(await client.Indices.AliasExistsAsync(aliasRequest)).Exists)
                {
                    // This covers indexes that already existed without the alias, for example ones
                    // made before the group alias was chosen.
                    await client.Indices.PutAliasAsync(Indices.Index(indexName), _groupNameAlias);
                }

                // A fresh GUID id means every call adds a new document; repeated logging of the
                // same object never overwrites.
                await client.IndexAsync(commandObject,
                    idx => idx.Index(indexName)
                        .Id(new Id(Guid.NewGuid().ToString()))
                        .RequestConfiguration(r => r.ThrowExceptions(throwExceptionOnFailure)));
            }
            catch (Exception)
            {
                // With the flag false, every failure in the steps above is silently dropped, and
                // the caller cannot tell whether the document was stored.
                if(throwExceptionOnFailure) throw;
            }
        }
    }
}
