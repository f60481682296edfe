namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_OBJ8XXX; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Master objects 0x8000-0x8FFF (configured slaves).
    /// </summary>
    public class DN_EC_T_OBJ8XXX
    {
        public ushort wSubIndex0;
        public ushort wFixedStationAddr;
        public string szType;
        public string szName;
        public uint dwDeviceType;
        public uint dwVendorID;
        public uint dwProductCode;
        public uint dwRevision;
        public uint dwSerial;
        public ushort wMailboxOutSize;
        public ushort wMailboxInSize;
    }
}
