namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_GET_SLAVE_INFO; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_GET_SLAVE_INFO
    {
        /// <summary>
        /// Names must match SDN_EC_T_GET_SLAVE_INFO, because the copy pairs fields by name. Keep
        /// them as they are.
        /// </summary>
        public uint dwScanBusStatus;
        public uint dwVendorId;
        public uint dwProductCode;
        public uint dwRevisionNumber;
        public uint dwSerialNumber;
        public ushort wPortState;
        public bool bDcSupport;
        public bool bDc64Support;
        public ushort wAliasAddress;
        public ushort wPhysAddress;
        public uint dwPdOffsIn;
        public uint dwPdSizeIn;
        public uint dwPdOffsOut;
        public uint dwPdSizeOut;
        public uint dwPdOffsIn2;
        public uint dwPdSizeIn2;
        public uint dwPdOffsOut2;
        public uint dwPdSizeOut2;
        public uint dwPdOffsIn3;
        public uint dwPdSizeIn3;
        public uint dwPdOffsOut3;
        public uint dwPdSizeOut3;
        public uint dwPdOffsIn4;
        public uint dwPdSizeIn4;
        public uint dwPdOffsOut4;
        public uint dwPdSizeOut4;
        public ushort wCfgPhyAddress;
        /// <summary>
        /// This is held as a string despite its name. The name is kept for the by-name copy.
        /// </summary>
        public string abyDeviceName;
        public bool bIsMailboxSlave;
        public uint dwMbxOutSize;
        public uint dwMbxInSize;
        public uint dwMbxOutSize2;
        public uint dwMbxInSize2;
        public uint dwErrorCode;
        public uint dwSBErrorCode;
        public byte byPortDescriptor;
        public byte byESCType;
        public ushort wSupportedMbxProtocols;
        public ushort wAlStatusValue;
        public ushort wAlStatusCode;
        public bool bIsOptional;
        public bool bIsPresent;
        public ushort wNumProcessVarsInp;
        public ushort wNumProcessVarsOutp;
        public uint dwSlaveId;
        public bool bIsHCGroupPresent;
        /// <summary>
        /// This name differs from adwPortSlaveIds in DN_EC_T_BUS_SLAVE_INFO. Each follows its own
        /// source struct. The array is null until filled.
        /// </summary>
        public uint[] aPortSlaveIds;
        public uint dwSystemTimeDifference;
    }
}
