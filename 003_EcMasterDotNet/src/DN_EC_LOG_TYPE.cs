namespace EcMasterDotNet
{
    /// <summary>
    /// Kind of a native debug message; passed on as the native side numbers it.
    /// </summary>
    public enum DN_EC_LOG_TYPE : uint
    {
    }
}
