namespace EcMasterDotNet
{
    /// <summary>
    /// State of the pass-through server; passed on as the native side numbers it.
    /// </summary>
    public enum DN_EC_PTS_STATE : uint
    {
    }
}
