namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Values run from Error (0) up to None (4), so a zero-initialised value reads as Error, not
    /// None.
    /// </summary>
    public enum EVPErrorTypes
    {
        Error = 0,
        Warning = 1,
        Info = 2,
        Success = 3,
        None = 4,

        // Names under which the callers use the types above.
        Information = Info,
        Notification = Info,
        Message = Info,
        SuccessfullyOperationState = Success,
        Critical = Error,
        LevelError = Error,
        vpError = Error,
        SoftError = Warning,
        Empty = None,
        Unknown = None,
        Unkown = None,

        // Sources of an error that the output lists show apart.
        Communication = 5,
        Consistency = 6,
        Internal = 7,
        PlcVisu_Error = 8,
        TRACE_ERROR = 9
    }
}
