namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_SB_SLAVEINFO_RES_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// The requested entry: dwInfoLength valid bytes in abyInfo.
    /// </summary>
    public class SB_SLAVEINFO_RES_DESC
    {
        public INFOENTRY eInfoEntry;
        public uint dwInfoLength;
        public byte[] abyInfo;
    }
}
