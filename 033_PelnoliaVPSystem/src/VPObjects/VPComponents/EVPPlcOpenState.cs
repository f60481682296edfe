namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Describes the PLCopen state of an axis.
    /// </summary>
    public enum EVPPlcOpenState
    {
        /// <summary>
        /// Undefined state.
        /// </summary>
        UndefinedState = 0,

        /// <summary>
        /// Disabled.
        /// </summary>
        Disabled = 1,

        /// <summary>
        /// Standstill.
        /// </summary>
        Standstill = 2,

        /// <summary>
        /// Homing.
        /// </summary>
        Homing = 3,

        /// <summary>
        /// Discrete motion.
        /// </summary>
        DiscreteMotion = 4,

        /// <summary>
        /// Continous motion.
        /// </summary>
        ContinousMotion = 5,

        /// <summary>
        /// Synchronised motion.
        /// </summary>
        SynchronisedMotion = 6,

        /// <summary>
        /// Stopping.
        /// </summary>
        Stopping = 7,

        /// <summary>
        /// Error stop.
        /// </summary>
        ErrorStop = 8,
    }
}
