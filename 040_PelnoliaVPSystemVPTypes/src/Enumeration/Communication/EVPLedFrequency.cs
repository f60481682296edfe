namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Specifies the various entities that represent led frequency. Each enumerated value represents different options for illumination
    /// </summary>
    public enum EVPLedFrequency
    {
        Constant = 0,
        Quick = 1,
        Slow = 2,
        /// <summary>
        /// Unknown is 0xFF, not 0; an unset value reads as Constant.
        /// </summary>
        Unknown = 0xFF,
    }
}
