namespace EcMasterDotNet
{
    /// <summary>
    /// Status of a mailbox transfer; passed on as the native side numbers it.
    /// </summary>
    public enum DN_EC_T_MBXTFER_STATUS : uint
    {
    }
}
