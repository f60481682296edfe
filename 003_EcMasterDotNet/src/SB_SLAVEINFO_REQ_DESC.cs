namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_SB_SLAVEINFO_REQ_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Asks for one INFOENTRY of the slave at wAutoIncAddress.
    /// </summary>
    public class SB_SLAVEINFO_REQ_DESC
    {
        public INFOENTRY eInfoEntry;
        public ushort wAutoIncAddress;
    }
}
