namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_AOE_NETID; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Six address bytes.
    /// </summary>
    public class DN_EC_T_AOE_NETID
    {
        public byte[] aby;
    }
}
