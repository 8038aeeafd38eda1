using System.Collections.Generic;

namespace TELTATRO.ServiceInfrastructure.Logging.LogEntryTypes
{
    public class TraceEventLog
    {
        public string? LogMessage { get; set; }
        public IEnumerable<string>? Tags { get; set; }
    }
}
