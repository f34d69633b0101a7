namespace DataExchange.Interfaces
{
    /// <summary>
    /// Receives the events of the data exchange logger.
    /// </summary>
    public interface ILogListener
    {
        void Initialize();
        bool ShouldLog(ILogData logData);
        void LogEvent(ILogData logData);
    }
}
