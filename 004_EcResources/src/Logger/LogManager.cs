/*
 * Fans log entries out to registered ILogger observers. It is itself an ILogger, so managers can
 * be nested. A lazily created global manager is the root. Any other manager that registers an
 * observer also registers itself with the global one, so messages sent to the global manager reach
 * every sub-manager's loggers.
 */
namespace EcResources.Logger
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using EcResources.Language;

    public class LogManager : ILogger
    {
        #region Constructors and Destructors

        public LogManager()
        {
            this._observers = new List<ILogger>();
        }

        #endregion

        #region Static Fields

        private static LogManager _globalLogger;

        #endregion

        #region Fields

        private readonly List<ILogger> _observers;

        #endregion

        #region Static Properties

        public static LogManager GlobalLogger
        {
            get { return _globalLogger ?? (_globalLogger = new LogManager()); }

            // Replacing the global manager does not move observers or sub-managers registered with
            // the previous one.
            set { _globalLogger = value; }
        }

        #endregion

        #region Public Methods

        public void LogMsg(LogEntry logEntry)
        {
            foreach (ILogger observer in this._observers)
            {
                observer.LogMsg(logEntry);
            }
        }

        public void SetLogLevel(LogLevel lvl)
        {
            foreach (ILogger observer in this._observers)
            {
                observer.SetLogLevel(lvl);
            }
        }

        /// <summary>
        /// True when at least one observer would accept the level; false when there are no
        /// observers.
        /// </summary>
        public bool ProcessMessage(LogLevel lvl)
        {
            return this._observers.Any(logger => logger.ProcessMessage(lvl));
        }

        /// <summary>
        /// A duplicate registration is ignored. A non-global manager adds itself to the global
        /// manager on each new observer, and the global manager's own duplicate check keeps it to
        /// one entry.
        /// </summary>
        public void RegisterLogger(ILogger observer)
        {
            if (this._observers.Contains(observer))
            {
                return;
            }
            this._observers.Add(observer);
            if (GlobalLogger != this)
            {
                GlobalLogger.RegisterLogger(this);
            }
        }

        public void UnregisterLogger(ILogger observer)
        {
            if (!this._observers.Contains(observer))
                return;
            this._observers.Remove(observer);
            // When a sub-manager loses an observer, the global manager drops every sub-manager
            // left empty.
            if (GlobalLogger != this)
                GlobalLogger.RemoveUnusedLogManagers();
        }

        public void LogMsg(LogLevel logLevel, string msg)
        {
            var logEntry = new LogEntry { LogLevel = logLevel, Msg = msg, Time = DateTime.Now };
            this.LogMsg(logEntry);
        }

        /// <summary>
        /// The level follows the id's range: ids at or above EErr are errors, then EWarn, then
        /// EInfo, and anything lower is debug. The id, cast to int, also selects the language
        /// manager text, which serves as a format string when args is not null.
        /// </summary>
        public void LogMsg(LogMsg msgId, params object[] args)
        {
            var logLevel = LogLevel.EDebug;
            if (msgId >= Logger.LogMsg.EErr)
            {
                logLevel = LogLevel.EError;
            }
            else if (msgId >= Logger.LogMsg.EWarn)
            {
                logLevel = LogLevel.EWarn;
            }
            else if (msgId >= Logger.LogMsg.EInfo)
            {
                logLevel = LogLevel.EInfo;
            }
            if (args != null)
                this.LogMsg(
                    logLevel, string.Format(EcLanguageManager.Instance[(int)msgId].Text, args));
            else
                this.LogMsg(logLevel, EcLanguageManager.Instance[(int)msgId].Text);
        }

        /// <summary>
        /// Writes two entries: the localized internal-error text formatted with msg, and msg itself
        /// at debug level.
        /// </summary>
        public void LogInternal(string msg)
        {
            this.LogMsg(Logger.LogMsg.EErrInternal, msg);
            this.LogMsg(LogLevel.EDebug, msg);
        }

        public void LogDebug(string msg)
        {
            this.LogMsg(LogLevel.EDebug, msg);
        }

        public void LogWarn(string msg)
        {
            this.LogMsg(LogLevel.EWarn, msg);
        }

        public void LogError(string msg)
        {
            this.LogMsg(LogLevel.EError, msg);
        }

        public void LogInfo(string msg)
        {
            this.LogMsg(LogLevel.EInfo, msg);
        }

        public void LogException(string fname, Exception e)
        {
            InternalError.ExceptionCount++;
            // Logged at ELogFile level, with the exception text followed by the current stack
            // trace.
            this.LogMsg(LogLevel.ELogFile, string.Format("Exception in '{0}':\n", fname) + e + "\n!STACKTRACE!\n" + Environment.StackTrace);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Restarts the scan after each removal, because removing from the list inside foreach
        /// would make the enumerator throw.
        /// </summary>
        private void RemoveUnusedLogManagers()
        {
            bool removedManager;
            do
            {
                removedManager = false;
                foreach (ILogger observer in this._observers)
                {
                    var subLogger = observer as LogManager;
                    if (subLogger == null || subLogger._observers.Count != 0)
                        continue;
                    this._observers.Remove(observer);
                    removedManager = true;
                    break;
                }
            }
            while (removedManager);
        }

        #endregion
    }
}
