namespace EcMasterDotNet
{
    /// <summary>
    /// Log level of the native master; higher values log more, 0 logs nothing.
    /// </summary>
    public enum DN_EC_LOG_LEVEL : uint
    {
        EC_LOG_LEVEL_SILENT = 0
    }
}
