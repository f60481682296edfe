namespace EcMasterDotNet
{
    /// <summary>
    /// Codes of the remote access (RAS) client notifications.
    /// </summary>
    public enum DN_RasNotifyCode : uint
    {
        CONNECTION = 0x00000001,
        EC_E_NOTIFY_CLIENT_RAS_SRVCONNSTATUS = CONNECTION
    }
}
