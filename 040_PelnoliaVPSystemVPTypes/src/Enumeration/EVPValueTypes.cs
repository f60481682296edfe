namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Specifies the various entities that represent PII and PIQ areas. 
    /// Each enumerated value represents the PII or PIQ area for an entity.
    /// </summary>
    public enum EVPValueTypes
    {
        /// <summary>
        /// Function is 0, so an unset field reads as Function, not Default.
        /// </summary>
        Function = 0,
        CyclAccess = 1,
        Ro = 2,
        Default = 3,

        VALUE = 4
    }
}
