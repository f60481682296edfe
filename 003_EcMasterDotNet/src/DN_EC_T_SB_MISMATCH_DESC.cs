namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_SB_MISMATCH_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_SB_MISMATCH_DESC
    {
        /// <summary>
        /// Names must match SDN_EC_T_SB_MISMATCH_DESC for the by-name copy. Prev fields describe
        /// the preceding slave.
        /// </summary>
        public ushort wPrevFixedAddress;
        public ushort wPrevPort;
        public ushort wPrevAIncAddress;
        public ushort wBusAIncAddress;
        public uint dwBusVendorId;
        public uint dwBusProdCode;
        public uint dwBusRevisionNo;
        public uint dwBusSerialNo;
        /// <summary>
        /// Bus fields hold what the scan found and Cfg fields hold the configuration, so they are
        /// compared pairwise.
        /// </summary>
        public ushort wBusFixedAddress;
        public ushort wIdentificationVal;
        public ushort wCfgFixedAddress;
        public ushort wCfgAIncAddress;
        public uint dwCfgVendorId;
        public uint dwCfgProdCode;
        public uint dwCfgRevisionNo;
        public uint dwCfgSerialNo;
        public bool bIdentValidationError;
        /// <summary>
        /// An array with no length set here; null until a copy fills it.
        /// </summary>
        public ushort[] oIdentCmdHdr;
        public uint dwCmdData;
        public uint dwCmdVMask;
        public uint dwCmdVData;
    }
}
