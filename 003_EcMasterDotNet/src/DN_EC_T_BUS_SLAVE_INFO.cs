namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_BUS_SLAVE_INFO; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_BUS_SLAVE_INFO
    {
        /// <summary>
        /// Names must match the fields of SDN_EC_T_BUS_SLAVE_INFO, because the copy pairs fields by
        /// name. A renamed field is left out of that copy.
        /// </summary>
        public uint dwSlaveId;
        /// <summary>
        /// This class sets no length for the array. It stays null until a copy fills it.
        /// </summary>
        public uint[] adwPortSlaveIds;
        public ushort wPortState;
        public ushort wAutoIncAddress;
        public bool bDcSupport;
        public bool bDc64Support;
        public uint dwVendorId;
        public uint dwProductCode;
        public uint dwRevisionNumber;
        public uint dwSerialNumber;
        public byte byESCType;
        public byte byESCRevision;
        public ushort wESCBuild;
        public byte byPortDescriptor;
        public ushort wFeaturesSupported;
        public ushort wStationAddress;
        public ushort wAliasAddress;
        public ushort wAlStatus;
        public ushort wAlStatusCode;
        public uint dwSystemTimeDifference;
        public ushort wMbxSupportedProtocols;
        public ushort wDlStatus;
        public ushort wPrevPort;
        public ushort wIdentifyData;
        public bool bLineCrossed;
        public uint dwSlaveDelay;
        public uint dwPropagDelay;
        public bool bIsRefClock;
        public bool bIsDeviceEmulation;
    }
}
