/*
 * Holds a method name, its arguments and a creation time. All three are read-only and are set only
 * through the constructor.
 */
using System;
using System.Collections.Generic;

namespace TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.Model
{
    public class MethodCall
    {
        public string MethodName { get; }
        public IEnumerable<Object> MethodParameters { get; }
        public DateTime Created { get; }

        public MethodCall(string methodName, IEnumerable<Object> methodParameters, DateTime created)
        {
            MethodName = methodName;
            // The given sequence is kept as passed, so a lazy enumerable is evaluated each time it
            // is read.
            MethodParameters = methodParameters;
            Created = created;
        }
    }
}
