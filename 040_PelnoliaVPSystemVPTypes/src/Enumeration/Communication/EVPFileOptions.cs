namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Specifies the various entities that represent file option. Each enumerated value represents option to be associated for an entity
    /// </summary>
    public enum EVPFileOptions
    {
        /// <summary>
        /// Append is 0, so an unset option appends rather than overrides.
        /// </summary>
        Append = 0,
        Override = 1,
        New = 2,
    }
}
