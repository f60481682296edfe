namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Specifies the various entities that represent file location. Each enumerated value represents location to be associated for an entity
    /// </summary>
    public enum EVPFileLocations
    {
        /// <summary>
        /// Flash is 0, so an unset location reads as Flash.
        /// </summary>
        Flash = 0,
        Ram = 1,
        Rom = 2,

        Device = 3,
        ICE = 4
    }
}
