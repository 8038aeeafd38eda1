/*
 * Shape of a log document for an incoming service request, mapped by NEST attributes. It can hold
 * an optional geo-point location.
 */
using System;
using Nest;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.LogEntryTypes
{
    public class ServiceRequestLogEntry
    {
        [Text]
        public string? Method { get; set; }

        [Text]
        public string? Path { get; set; }

        [Text]
        public string? Parameters { get; set; }

        [Text]
        public string? UserHostAddress { get; set; }

        [Date]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The GeoPoint attribute maps this as an Elasticsearch geo_point, so location queries can
        /// use it.
        /// </summary>
        [GeoPoint]
        public GeoLocation? GeoLocation { get; set; }

        public ServiceRequestLogEntry()
        {
            Timestamp = DateTime.Now;
        }
    }
}
