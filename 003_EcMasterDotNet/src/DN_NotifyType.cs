namespace EcMasterDotNet
{
    /// <summary>
    /// Class of a notification as the native side reports it.
    /// </summary>
    public enum DN_NotifyType : uint
    {
        EC_NOTIFYTYPE_INFO = 0,
        EC_NOTIFYTYPE_WARN = 1,
        EC_NOTIFYTYPE_ERROR = 2,
        EC_NOTIFYTYPE_STATUS = 3
    }
}
