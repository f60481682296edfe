namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Specifies the various entities that represent device types. Each enumerated value represents the type to be associated for an entity
    /// </summary>
    public enum EVPDeviceTypes
    {
        /// <summary>
        /// Default is 0; explicit values keep Hmi at 3 when members move.
        /// </summary>
        Default = 0,
        Plc = 1,
        ExternDevice = 2,//Added
        Hmi = 3,//Added
    }
}
