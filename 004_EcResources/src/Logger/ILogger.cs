namespace EcResources.Logger
{
    /// <summary>
    /// A log sink. LogManager forwards every entry to the loggers registered with it.
    /// </summary>
    public interface ILogger
    {
        void LogMsg(LogEntry logEntry);

        void SetLogLevel(LogLevel logLevel);

        /// <summary>
        /// True when an entry of the given level would be logged.
        /// </summary>
        bool ProcessMessage(LogLevel logLevel);
    }
}
