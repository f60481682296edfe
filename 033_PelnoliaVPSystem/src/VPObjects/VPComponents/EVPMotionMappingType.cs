namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Describes the type of a motion mapping.
    /// </summary>
    public enum EVPMotionMappingType
    {
        /// <summary>
        /// Unknown mapping.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Default motion mapping.
        /// </summary>
        DefaultMotionMapping = 1,

        /// <summary>
        /// Extended motion mapping.
        /// </summary>
        ExtendedMotionMapping = 2,
    }
}
