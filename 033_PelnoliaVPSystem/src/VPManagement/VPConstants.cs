namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Binding class Strings
    /// </summary>
    public static class VPBindingClasses
    {
        /// <summary>
        /// Binding constant
        /// </summary>
        public const string CATALOG = "VPBINDINGCATALOG";

        /// <summary>
        /// Binding constant
        /// </summary>
        public const string PROJECT = "VPBINDINGPROJECT";

        /// <summary>
        /// Binding constant
        /// </summary>
        public const string USER = "VPBINDINGUSERMANAGEMENT";

        /// <summary>
        /// Binding constant
        /// </summary>
        public const string LOCKING = "VPBINDINGLOCKMANAGEMENT";

        /// <summary>
        /// Binding constant
        /// </summary>
        public const string VERSION = "VPBINDINGVERSION";

        /// <summary>
        /// Binding constant if unknown
        /// </summary>
        public const string UNKNOWN = "UNKNOWN";

    }

    /// <summary>
    /// Log levels ordered from None to Trace. ProjectLog and the categories after it are extra
    /// categories after Trace.
    /// </summary>
    public enum VPLogCategory
    {
        None,
        Error,
        Warn,
        Info,
        Debug,
        Trace,
        ProjectLog,
        Warning,
        Message,
        System,
        Diagnose,
        UserInformation,
        TraceReadWriteError
    }
}
