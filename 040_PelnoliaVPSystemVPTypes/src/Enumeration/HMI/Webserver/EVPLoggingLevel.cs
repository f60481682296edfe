/*
 * Logging levels rising from Debug 1 to Error 4; 0, the default value, is Invalid.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.HMI.Webserver
{
    public enum EVPLoggingLevel
    {
        Invalid = 0,
        Debug,
        Info,
        Warning,
        Error
    }
}
