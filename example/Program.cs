using System;
using System.Threading.Tasks;
using Nest;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Configuration;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.LogEntryTypes;
using TELTATRO.ServiceInfrastructure.Elasticsearch.Logging.Model;
using TELTATRO.ServiceInfrastructure.Logging;
using TELTATRO.ServiceInfrastructure.Logging.LogEntryTypes;

namespace Example
{
    // Logs one of each command and event against the Elasticsearch at the given URL:
    // dotnet run --project example -- [url] [username] [password]
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var configuration = new ElasticConfiguration
            {
                ElasticSearchBaseUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:9200",
                ElasticSearchUsername = args.Length > 1 ? args[1] : null,
                ElasticSearchPassword = args.Length > 2 ? args[2] : null
            };
            ICommandLogger commandLogger = new ElasticCommandLogger("commands", configuration, LogSuffixType.YearAndMonth);
            IEventLogger eventLogger = new ElasticEventLogger(configuration);

            await commandLogger.LogCommand(new ServiceRequestLogEntry { Method = "GET", Path = "/orders", GeoLocation = new GeoLocation(52.37, 4.89) }, true);
            await commandLogger.LogCommand(new ErrorResponseLogEntry { Message = "Order not found", Path = "/orders/42", StatusCode = 404 }, true);
            await commandLogger.LogCommand(new ServiceNotAvailableLogEntry { ServiceName = "payments", AttemptNumber = 1 }, true);
            await commandLogger.LogCommand(new MethodCall("PlaceOrder", new object[] { 42, "express" }, DateTime.Now), true);

            eventLogger.AddToSystemLog(new ObjectEventLog { AssociatedObject = new MethodCall("CancelOrder", new object[] { 42 }, DateTime.Now) });
            eventLogger.AddToSystemLog(new TraceEventLog { LogMessage = "Order shipped", Tags = new[] { "orders", "shipping" } });
            eventLogger.AddToSystemLog("Cache warmed", new[] { "cache" });
            try
            {
                throw new InvalidOperationException("The payment service refused the order.");
            }
            catch (Exception ex)
            {
                eventLogger.AddToErrorLog(ex, "Payment failed", "Retry the payment later");
            }

            // The event sink sends its batch every two seconds and the logger has no flush.
            await Task.Delay(TimeSpan.FromSeconds(5));
            Console.WriteLine("Logged 4 commands and 4 events.");
        }
    }
}
