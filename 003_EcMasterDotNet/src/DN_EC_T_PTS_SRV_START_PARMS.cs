namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_PTS_SRV_START_PARMS; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_PTS_SRV_START_PARMS
    {
        public byte[] oIpAddr;
        public uint dwPtsThreadPriority;
        public ushort wPort;
    }
}
