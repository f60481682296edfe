namespace EcMasterDotNet
{
    /// <summary>
    /// Kind of a frame response error; passed on as the native side numbers it.
    /// </summary>
    public enum DN_EC_T_FRAME_RSPERR_TYPE : uint
    {
    }
}
