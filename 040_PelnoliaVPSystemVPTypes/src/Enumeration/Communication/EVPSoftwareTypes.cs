namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Specifies the various entities that represent software type. Each enumerated value represents the type to be associated for an entity
    /// </summary>
    public enum EVPSoftwareTypes
    {
        /// <summary>
        /// ProtoTyp is 0, so an unset type reads as ProtoTyp.
        /// </summary>
        ProtoTyp = 0,
        CustomerVersion = 1,
        LaborVersion = 2
    }
}
