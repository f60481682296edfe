namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_COE_ENTRYDESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_COE_ENTRYDESC
    {
        public ushort wObIndex;
        public byte byObSubIndex;
        public byte byValueInfo;
        public ushort wDataType;
        public ushort wBitLen;
        public byte byObAccess;
        public bool bRxPdoMapping;
        public bool bTxPdoMapping;
        public bool bObCanBeUsedForBackup;
        public bool bObCanBeUsedForSettings;
        public ushort dwUnitType;
        public string szObName;
    }
}
