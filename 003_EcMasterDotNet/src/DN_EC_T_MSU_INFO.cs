namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_MSU_INFO; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_MSU_INFO
    {
        public ushort wMsuId;
        public uint dwBitOffsIn;
        public uint dwBitSizeIn;
        public uint dwBitOffsOut;
        public uint dwBitSizeOut;
        public ushort wWkcStateDiagOffsIn;
        public ushort wWkcStateDiagOffsOut;
    }
}
