namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_SLAVE_PROP; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_SLAVE_PROP
    {
        public ushort wStationAddress;
        public ushort wAutoIncAddr;
        public string achName;
    }
}
