namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_ETHERNET_ADDRESS; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Six address bytes.
    /// </summary>
    public class DN_ETHERNET_ADDRESS
    {
        public byte[] b;
    }
}
