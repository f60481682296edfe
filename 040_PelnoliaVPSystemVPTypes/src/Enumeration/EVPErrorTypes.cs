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
        None = 4
    }
}
