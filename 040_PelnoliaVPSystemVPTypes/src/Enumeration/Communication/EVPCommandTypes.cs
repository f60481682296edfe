namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Command types for a plc.
    /// </summary>
    public enum EVPCommandTypes
    {
        /// <summary>
        /// Implicit values: Stop is 0, CopyRamToRom is 4; append only.
        /// </summary>
        Stop,
        HotRestart,
        ColdRestart,
        MemoryReset,
        CopyRamToRom
    }
}
