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
        Warning,

        // Names under which the callers use the states above.
        ConsitencyErrorHardware = ConsistencyErrorHardware,
        HardwareConsistencyError = ConsistencyErrorHardware,
        ConsitencyWarningHardware = ConsistencyWarningHardware,
        HardwareConsistencyWarning = ConsistencyWarningHardware,
        InconsistentError = ConsistencyError,
        FatalError = Error
    };
}
