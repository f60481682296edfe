namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// The enum EVPItemInfoState represents the state of class VPItemInfo
    /// </summary>
    public enum EVPItemInfoState
    {
        /// <summary>
        /// The consistency error
        /// </summary>
        ConsistencyError,
        /// <summary>
        /// The consistency warning
        /// </summary>
        ConsistencyWarning,
        /// <summary>
        /// The consistency error hardware
        /// </summary>
        ConsistencyErrorHardware,
        /// <summary>
        /// The consistency warning hardware
        /// </summary>
        ConsistencyWarningHardware,
        /// <summary>
        /// The error
        /// </summary>
        Error,
        /// <summary>
        /// The warning
        /// </summary>
        Warning
    };
}
