namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_ADS_ADAPTER_START_PARMS; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// dwSize is filled in on the way to the native side.
    /// </summary>
    public class DN_EC_T_ADS_ADAPTER_START_PARMS
    {
        public uint dwSignature;
        public uint dwThreadPriority;
        public DN_EC_T_AOE_NETID targetNetID;
        public ushort targetPort;
    }
}
