namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_CFG_SLAVE_INFO; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_CFG_SLAVE_INFO
    {
        /// <summary>
        /// Names must match SDN_EC_T_CFG_SLAVE_INFO, because the copy pairs fields by name. Keep
        /// the names as they stand even where the type differs.
        /// </summary>
        public uint dwSlaveId;
        /// <summary>
        /// This is a string here despite its name. Renaming it to fit the type would break the
        /// by-name copy.
        /// </summary>
        public string abyDeviceName;
        public uint dwHCGroupIdx;
        public bool bIsPresent;
        public bool bIsHCGroupPresent;
        public uint dwVendorId;
        public uint dwProductCode;
        public uint dwRevisionNumber;
        public uint dwSerialNumber;
        public ushort wStationAddress;
        public ushort wAutoIncAddress;
        public uint dwPdOffsIn;
        public uint dwPdSizeIn;
        public uint dwPdOffsOut;
        public uint dwPdSizeOut;
        /// <summary>
        /// Areas 2 to 4 repeat the offset and size pair of the first area, so they are renamed or
        /// removed together.
        /// </summary>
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
        public uint dwMbxSupportedProtocols;
        public uint dwMbxOutSize;
        public uint dwMbxInSize;
        public uint dwMbxOutSize2;
        public uint dwMbxInSize2;
        public bool bDcSupport;
        public ushort wNumProcessVarsInp;
        public ushort wNumProcessVarsOutp;
        public ushort wPrevStationAddress;
        public ushort wPrevPort;
        public ushort wIdentifyAdo;
        public ushort wIdentifyData;
        public byte byPortDescriptor;
        /// <summary>
        /// All four arrays have no length set here and stay null until a copy fills them.
        /// </summary>
        public ushort[] wWkcStateDiagOffsIn;
        public ushort[] wWkcStateDiagOffsOut;
        public ushort[] awMasterSyncUnitIn;
        public ushort[] awMasterSyncUnitOut;
        public bool bDisabled;
        public bool bDisconnected;
        public bool bExtended;

        /// <summary>
        /// Station address and port of the slave this one is connected to (the previous slave).
        /// </summary>
        public ushort wParentPhysAddr { get { return wPrevStationAddress; } }
        /// <summary>
        /// Both properties are read-only views of wPrevStationAddress and wPrevPort. Writing those
        /// fields changes them.
        /// </summary>
        public ushort wParentPort { get { return wPrevPort; } }
    }
}
