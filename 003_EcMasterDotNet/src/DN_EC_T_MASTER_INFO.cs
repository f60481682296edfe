namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_MASTER_INFO; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_MASTER_INFO
    {
        public uint dwMasterVersion;
    }
}
