namespace EcMasterDotNet
{
    /// <summary>
    /// Debug message of the native master with its kind and level.
    /// </summary>
    public delegate void DbgMsgNotification(DN_EC_LOG_TYPE type, DN_EC_LOG_LEVEL severity, string msg);
}
