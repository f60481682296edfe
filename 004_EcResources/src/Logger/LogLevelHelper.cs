/*
 * Converts between log levels and the three-letter codes that LogEntry prints. GetName turns
 * EDebug, EInfo and EWarn into DBG, INF and WRN, and every other level into ERR.
 */
namespace EcResources.Logger
{
    public static class LogLevelHelper
    {
        #region Public Methods

        public static string GetName(this LogLevel input)
        {
            switch (input)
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

        /// <summary>
        /// The receiver is not used; only value counts. DBG, INF and WRN map back to their levels,
        /// while any other string, including null, gives EError.
        /// </summary>
        public static LogLevel Parse(this LogLevel input, string value)
        {
            var logLevel = LogLevel.EError;
            switch (value)
            {
                case "DBG":
                    logLevel = LogLevel.EDebug;
                    break;
                case "INF":
                    logLevel = LogLevel.EInfo;
                    break;
                case "WRN":
                    logLevel = LogLevel.EWarn;
                    break;
            }
            return logLevel;
        }

        #endregion
    }
}
