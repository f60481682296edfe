namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_OBJ3XXX; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Master objects 0x3000-0x3FFF (one per slave).
    /// </summary>
    public class DN_EC_T_OBJ3XXX
    {
        /// <summary>
        /// Names must match SDN_EC_T_OBJ3XXX, because the copy pairs fields by name. Keep them as
        /// they are even where two fields look alike.
        /// </summary>
        public ushort wSubIndex0;
        public bool bEntryValid;
        public uint dwVendorID;
        public uint dwProductCode;
        public uint dwRevisionNo;
        public uint dwSerialNo;
        /// <summary>
        /// A string, unlike the abyDeviceName fields of the other slave info classes.
        /// </summary>
        public string szDeviceName;
        public ushort wAutoIncAddr;
        public ushort wPhysAddr;
        public ushort wConfigPhysAddr;
        public ushort wAliasAddr;
        public ushort wPortState;
        public bool bDCSupport;
        public bool bDC64Support;
        public bool bMailboxSupport;
        public uint dwReqState;
        public uint dwCurState;
        public bool bErrFlagSet;
        public bool bEnableLinkMsgs;
        public uint dwErrorCode;
        public bool bSyncPulseActive;
        public uint dwDCSync0Period;
        public uint dwDCSync1Period;
        public uint dwSBErrorCode;
        /// <summary>
        /// The counters come in sets numbered 0 to 3, and each suffix is a separate field for the
        /// copy. Keep all four names in each set.
        /// </summary>
        public ushort wRxErrorCounter0;
        public ushort wRxErrorCounter1;
        public ushort wRxErrorCounter2;
        public ushort wRxErrorCounter3;
        public byte byFwdRxErrorCounter0;
        public byte byFwdRxErrorCounter1;
        public byte byFwdRxErrorCounter2;
        public byte byFwdRxErrorCounter3;
        public byte byEcatProcUnitErrorCounter;
        public byte byPDIErrorCounter;
        public ushort wMbxSupportedProtocols;
        public byte byLostLinkCounter0;
        public byte byLostLinkCounter1;
        public byte byLostLinkCounter2;
        public byte byLostLinkCounter3;
        public byte byFmmusSupported;
        public byte bySyncManagersSupported;
        public byte byRamSizeKb;
        public byte byPortDescriptor;
        public byte byESCType;
        public bool bSlaveIsOptional;
        public bool bSlaveIsPresent;
        /// <summary>
        /// This is named dwHotConnectGroupId here but dwHCGroupIdx in DN_EC_T_CFG_SLAVE_INFO. Each
        /// follows its own struct.
        /// </summary>
        public uint dwHotConnectGroupId;
        public uint dwSystemTimeDifference;
        public uint dwPdOffsIn;
        public uint dwPdSizeIn;
        public uint dwPdOffsOut;
        public uint dwPdSizeOut;
    }
}
