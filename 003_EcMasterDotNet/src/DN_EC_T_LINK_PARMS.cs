namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_LINK_PARMS; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_LINK_PARMS
    {
        public ELinkType eLinkType;
        public ELinkMode eLinkMode;
        public uint dwInstance;
        public DN_EC_T_LINK_PARMS_WINPCAP oWinPcap;
    }
}
