namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Specifies the various entities that represent operation mode. Each enumerated value represents the mode to be associated for an entity
    /// </summary>
    public enum EVPModeSwitchPositions
    {
        Stop = 0,
        Run = 1,
        RunP = 2,
        /// <summary>
        /// Unknown is 0xFF, not 0; an unset value reads as Stop.
        /// </summary>
        Unknown = 0xFF,
    }
}
