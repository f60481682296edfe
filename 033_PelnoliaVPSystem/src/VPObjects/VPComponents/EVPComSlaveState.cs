namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Describes the communication state of a slave.
    /// </summary>
    public enum EVPComSlaveState
    {
        /// <summary>
        /// Unknown state.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Init state.
        /// </summary>
        Init = 1,

        /// <summary>
        /// Pre-operational state.
        /// </summary>
        PreOp = 2,

        /// <summary>
        /// Bootstrap state.
        /// </summary>
        BootStrap = 3,

        /// <summary>
        /// Safe-operational state.
        /// </summary>
        SafeOp = 4,

        /// <summary>
        /// Operational state.
        /// </summary>
        Operational = 8,

        /// <summary>
        /// The slave is not projected.
        /// </summary>
        NoProjected = 255,
    }
}
