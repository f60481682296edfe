namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_SB_SLAVEINFO_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_SB_SLAVEINFO_DESC
    {
        public uint dwScanBusStatus;
        public uint dwVendorId;
        public uint dwProductCode;
        public uint dwRevisionNumber;
        public uint dwSerialNumber;
    }
}
