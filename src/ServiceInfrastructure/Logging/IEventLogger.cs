using System;
using System.Collections.Generic;
using TELTATRO.ServiceInfrastructure.Logging.LogEntryTypes;

namespace TELTATRO.ServiceInfrastructure.Logging
{
    public interface IEventLogger
    {
        void AddToSystemLog(ObjectEventLog objectEventLog);
        void AddToSystemLog(TraceEventLog traceEventLog);
        void AddToSystemLog(string traceMessage, IEnumerable<string>? tags = null);
        void AddToErrorLog(Exception ex, string friendlyErrorDescription, string suggestedAction);
    }
}
