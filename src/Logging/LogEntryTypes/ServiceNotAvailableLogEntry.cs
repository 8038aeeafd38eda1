/*
 * Shape of a log document for a service lookup that failed. Its attributes drive NEST's mapping,
 * and the timestamp is set once in local time.
 */
using System;
using Nest;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.LogEntryTypes
{
    public class ServiceNotAvailableLogEntry
    {
        [Text]
        public string? ServiceName { get; set; }

        [Text]
        public string? SearchedConsulUrl { get; set; }

        [Number]
        public int AttemptNumber { get; set; }

        /// <summary>
        /// There is no setter, so this is set only by the constructor.
        /// </summary>
        [Date]
        public DateTime Timestamp { get; }

        public ServiceNotAvailableLogEntry()
        {
            Timestamp = DateTime.Now;
        }
    }
}
