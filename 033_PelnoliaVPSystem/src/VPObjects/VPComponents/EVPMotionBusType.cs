namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Describes the bus type of a motion axis.
    /// </summary>
    public enum EVPMotionBusType
    {
        /// <summary>
        /// Unknown bus.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// EtherCAT.
        /// </summary>
        EtherCAT = 1,

        /// <summary>
        /// PROFINET.
        /// </summary>
        PROFINET = 2,

        /// <summary>
        /// Virtual axis.
        /// </summary>
        Virtual = 3,
    }
}
