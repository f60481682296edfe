namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_LINK_PARMS_WINPCAP; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_LINK_PARMS_WINPCAP
    {
        public byte[] abyIpAddress;
        public string szAdapterId;
    }
}
