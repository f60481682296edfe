namespace EcMasterDotNet
{
    /// <summary>
    /// Which slaves beside the addressed one a disable or disconnect call covers; passed on as
    /// the native side numbers it.
    /// </summary>
    public enum DN_EC_T_SLAVE_SELECTION : uint
    {
    }
}
