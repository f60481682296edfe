namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Specifies the various entities that represent file kinds. Each enumerated value represents kind to be associated for an entity
    /// </summary>
    public enum EVPFileKinds
    {
        /// <summary>
        /// Directory is 0, so an unset kind reads as Directory.
        /// </summary>
        Directory = 0,
        File = 1
    }
}
