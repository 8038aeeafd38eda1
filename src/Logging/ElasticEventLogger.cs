/*
 * Sends structured Serilog events to Elasticsearch through the Serilog Elasticsearch sink. The
 * sink writes to date-formatted indexes and a dead-letter index taken from the configuration. The
 * constructor builds one logger, and every method writes an Information or Error event through it.
 * The '@' in a template property makes Serilog store that argument as a structured object, not as
 * its ToString text.
 */
using System;
using System.Collections.Generic;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration;
using TELTATRO.ServiceInfrastructure.Logging;
using TELTATRO.ServiceInfrastructure.Logging.LogEntryTypes;
using Elasticsearch.Net;
using Serilog;
using Serilog.Formatting.Elasticsearch;
using Serilog.Sinks.Elasticsearch;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Logging
{
    public class ElasticEventLogger : IEventLogger
    {
        private readonly ILogger _logger;

        public ElasticEventLogger(IElasticConfiguration elasticConfiguration)
        {
            _logger = new LoggerConfiguration()
                .WriteTo.Elasticsearch(
                    new ElasticsearchSinkOptions(elasticConfiguration.GetConnectionUri())
                    {
                        AutoRegisterTemplate = true,
                        AutoRegisterTemplateVersion = AutoRegisterTemplateVersion.ESv6,
                        IndexFormat = elasticConfiguration.IndexFormat,
                        CustomFormatter = new ElasticsearchJsonFormatter(),
                        DeadLetterIndexName = elasticConfiguration.DeadLetterIndexName,
                    })
                .CreateLogger();
        }

        public void AddToSystemLog(ObjectEventLog objectEventLog)
        {
            var msgTemplate = "{Name}: {@AssociatedObject}";
            // Name is the runtime type name of the object, or null when there is no associated
            // object.
            _logger.Information(msgTemplate, objectEventLog.AssociatedObject?.GetType().Name,
                objectEventLog.AssociatedObject);
        }

        public void AddToSystemLog(TraceEventLog traceEventLog)
        {
            _logger.Information("{LogMessage} {@Tags}", traceEventLog.LogMessage, traceEventLog.Tags);
        }

        public void AddToSystemLog(string traceMessage, IEnumerable<string>? tags = null)
        {
            // Tags may be null; the event is still written, with a null Tags property.
            _logger.Information("{TraceMessage} {@Tags}", traceMessage, tags);
        }

        public void AddToErrorLog(Exception ex, string friendlyErrorDescription, string suggestedAction)
        {
            // The \r\n puts the suggested action on its own line in the rendered message.
            var msgTemplate = "ERROR: {FriendlyErrorDescription}. \r\nSuggested Action: {SuggestedAction}";
            _logger.Error(ex, msgTemplate, friendlyErrorDescription, suggestedAction);
        }
    }
}
