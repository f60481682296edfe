namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_PROCESS_VAR_INFO; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_PROCESS_VAR_INFO
    {
        public string szName;
        public ushort wDataType;
        public ushort wFixedAddr;
        public int nBitSize;
        public int nBitOffs;
        public bool bIsInputData;
    }
}
