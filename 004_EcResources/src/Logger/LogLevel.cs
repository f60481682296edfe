namespace EcResources.Logger
{
    /// <summary>
    /// Severity of a log entry. Loggers accept every level at or above their threshold, so the
    /// order counts: EDebug to EError are 0 to 3 (the numbers that the user setting "LogLevel" and
    /// the plug-in command AddToLog carry), ELogFile and ELogWebService pass every threshold.
    /// The names without the "E" prefix are the host integration's names for the same levels.
    /// </summary>
    public enum LogLevel
    {
        EDebug = 0,

        EInfo = 1,

        EWarn = 2,

        EError = 3,

        ELogFile = 4,

        ELogWebService = 5,

        Info = EInfo,

        Warning = EWarn,

        EWarning = EWarn,

        Error = EError,

        /// <summary>
        /// Threshold of the log window and the host's output window when running inside the host.
        /// </summary>
        Vpc = EInfo,
    }
}
