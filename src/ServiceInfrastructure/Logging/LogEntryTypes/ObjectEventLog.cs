namespace TELTATRO.ServiceInfrastructure.Logging.LogEntryTypes
{
    public class ObjectEventLog
    {
        public object? AssociatedObject { get; set; }
    }
}
