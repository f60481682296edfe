namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_CYC_CONFIG_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_CYC_CONFIG_DESC
    {
        public uint dwNumCycEntries;
        public uint dwTaskId;
        public uint dwPriority;
        public uint dwCycleTime;
    }
}
