namespace EcResources.Logger
{
    /// <summary>
    /// Severity of a log entry. Loggers accept every level at or above their threshold, so the
    /// order counts: EDebug to EError are 0 to 3 (the numbers that the user setting "LogLevel" and
    /// the plug-in command AddToLog carry), ELogFile and ELogWebService pass every threshold.
    /// </summary>
    public enum LogLevel
    {
        EDebug = 0,

        EInfo = 1,

        EWarn = 2,

        EError = 3,

        ELogFile = 4,

        ELogWebService = 5,
    }
}
