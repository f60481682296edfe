namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Command types for a plcs hardware clock.
    /// </summary>
    public enum EVPReadClockKinds
    {
        /// <summary>
        /// Start is 0, so an unset kind reads as Start.
        /// </summary>
        Start,
        Stop,
        OneTime
    }
}
