/*
 * Lists the index-name suffix choices, and turns one into the text appended to an index name.
 */
using System;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.Model
{
    public enum LogSuffixType
    {
        None,
        YearAndMonth
    }

    public static class LogSuffixTypeExtensions
    {
        public static string GetSuffixString(this LogSuffixType logSuffixType)
        {
            if (logSuffixType == LogSuffixType.YearAndMonth)
            {
                // Month has no zero padding: month 3 gives "-3", not "-03".
                return $"_{DateTime.Now.Year}-{DateTime.Now.Month}";
            }

            // Every value other than YearAndMonth, including None, adds nothing.
            return string.Empty;
        }
    }
}
