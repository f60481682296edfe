/*
 * Holds one log record of severity, time stamp and text. ToString renders it as the level code,
 * the time as yyyy-MM-dd HH:mm:ss and the message, separated by " | ".
 */
namespace EcResources.Logger
{
    using System;

    public class LogEntry
    {
        #region Public Properties

        public LogLevel LogLevel { get; set; }

        /// <summary>
        /// Three-letter code for the level; every level other than EDebug, EInfo and EWarn shows as
        /// ERR.
        /// </summary>
        public string LogLevelName
        {
            get
            {
                switch (LogLevel)
                {
                    case LogLevel.EDebug:
                        return "DBG";
                    case LogLevel.EInfo:
                        return "INF";
                    case LogLevel.EWarn:
                        return "WRN";
                    default:
                        return "ERR";
                }
            }
        }

        public DateTime Time { get; set; }

        public string Msg { get; set; }

        /// <summary>
        /// Msg under the name that the message window's column reads.
        /// </summary>
        public string Message => this.Msg;

        #endregion

        #region Public Methods

        public override string ToString()
        {
            var msg = this.Msg;
            return string.Format("{0} | {1} | {2}", this.LogLevelName, this.Time.ToString("yyyy-MM-dd HH:mm:ss"), msg);
        }

        #endregion
    }
}
