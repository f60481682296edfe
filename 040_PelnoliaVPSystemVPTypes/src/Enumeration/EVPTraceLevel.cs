namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration of available trace level.
    /// </summary>
    public enum EVPTraceLevel : byte
    {
        /// <summary>
        /// No trace
        /// </summary>
        NoTrace = 0,
        /// <summary>
        /// Trace only the error
        /// </summary>
        Error,
        /// <summary>
        ///  Trace warning and error messages
        /// </summary>
        Warning,
        /// <summary>
        ///  Simple Logging
        /// </summary>
        Info,
        /// <summary>
        /// Debug trace level
        /// </summary>
        Debug,

        // Names under which the online controllers use the levels above.
        None = NoTrace,
        Errors = Error,
        Important = Warning,
        Information = Info,
        Verbose = Debug
    }
}
