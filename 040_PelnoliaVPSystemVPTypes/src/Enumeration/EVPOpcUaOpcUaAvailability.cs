namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Specifies the various entities that represent access levels. Each enumerated value represents the access level for an entity. 
    /// The list is written into the PLC configuration data.
    /// </summary>
    public enum EVPOpcUaOpcUaAvailability
    {
        None = 0,
        Config1 = 1,
        Config2 = 2,
        /// <summary>
        /// Both (3) equals Config1 | Config2, so bit tests on 1 and 2 work.
        /// </summary>
        Both = 3,
    }
}
