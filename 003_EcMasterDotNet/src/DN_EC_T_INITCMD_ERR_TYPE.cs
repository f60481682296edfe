namespace EcMasterDotNet
{
    /// <summary>
    /// Kind of an init command error; passed on as the native side numbers it.
    /// </summary>
    public enum DN_EC_T_INITCMD_ERR_TYPE : uint
    {
    }
}
