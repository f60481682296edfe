namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_SLAVE_PRESENCE_NTFY_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Data of the SLAVE_PRESENCE notification; bPresent is 1 when the slave is there.
    /// </summary>
    public class DN_EC_T_SLAVE_PRESENCE_NTFY_DESC
    {
        public ushort wStationAddress;
        public byte bPresent;
    }
}
