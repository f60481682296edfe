namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_TRACE_DATA_INFO; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_TRACE_DATA_INFO
    {
        public byte[] pbyData;
        public uint dwOffset;
        public ushort wSize;
    }
}
