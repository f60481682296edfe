namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_COE_OBDESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_COE_OBDESC
    {
        public ushort wObIndex;
        public ushort wDataType;
        public byte byObjCode;
        public byte byObjCategory;
        public byte byMaxNumSubIndex;
        public string pchObName;
    }
}
