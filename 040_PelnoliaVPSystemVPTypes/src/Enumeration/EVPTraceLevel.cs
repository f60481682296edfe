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
    }
}
