/*
 * Shape of an error-response log document. The NEST attributes set the field type that AutoMap
 * gives each property: text, date or number. The timestamp is filled with local time at
 * construction.
 */
using System;
using Nest;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.LogEntryTypes
{
    public class ErrorResponseLogEntry
    {
        [Text]
        public string? Message { get; set; }

        [Text]
        public string? Method { get; set; }

        [Text]
        public string? Path { get; set; }

        [Text]
        public string? Parameters { get; set; }

        /// <summary>
        /// Mapped as text, so each tag is analysed, not stored as an exact keyword.
        /// </summary>
        [Text]
        public string[]? Tags { get; set; }

        [Text]
        public string? UserHostAddress { get; set; }

        [Date]
        public DateTime Timestamp { get; set; }

        [Number]
        public int StatusCode { get; set; }

        [Text]
        public string? StackTrace { get; set; }

        public ErrorResponseLogEntry()
        {
            // DateTime.Now gives local time, so stored values depend on the server's time zone.
            Timestamp = DateTime.Now;
        }
    }
}
