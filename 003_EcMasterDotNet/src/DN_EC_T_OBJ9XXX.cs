namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_OBJ9XXX; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Master objects 0x9000-0x9FFF (connected slaves).
    /// </summary>
    public class DN_EC_T_OBJ9XXX
    {
        public ushort wSubIndex0;
        public ushort wFixedStationAddr;
        public uint dwVendorID;
        public uint dwProductCode;
        public uint dwRevision;
        public uint dwSerial;
        public ushort wDLStatus;
    }
}
