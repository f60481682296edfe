/*
 * Base for loggers that share a severity threshold, starting at EInfo: an entry passes when its
 * level's enum value is at or above the threshold's.
 */
namespace EcResources.Logger
{
    public abstract class AbstractLogger : ILogger
    {
        #region Fields

        private LogLevel _logLevel = LogLevel.EInfo;

        #endregion

        #region Public Methods

        public abstract void LogMsg(LogEntry logEntry);

        public void SetLogLevel(LogLevel logLevel)
        {
            this._logLevel = logLevel;
        }

        public bool ProcessMessage(LogLevel logLevel)
        {
            return logLevel >= this._logLevel;
        }

        #endregion
    }
}
