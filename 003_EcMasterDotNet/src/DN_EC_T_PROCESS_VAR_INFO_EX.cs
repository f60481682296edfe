namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_PROCESS_VAR_INFO_EX; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_PROCESS_VAR_INFO_EX
    {
        public string szName;
        public ushort wDataType;
        public ushort wFixedAddr;
        public int nBitSize;
        public int nBitOffs;
        public bool bIsInputData;
        public ushort wIndex;
        public ushort wSubIndex;
        public ushort wPdoIndex;
        public ushort wWkcStateDiagOffs;
        public ushort wMasterSyncUnit;
    }
}
