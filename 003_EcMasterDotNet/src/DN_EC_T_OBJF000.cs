namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_OBJF000; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Master object 0xF000 (modular device profile).
    /// </summary>
    public class DN_EC_T_OBJF000
    {
        public ushort wSubIndex0;
        public ushort wIndexDistance;
        public ushort wMaxModuleCnt;
        public uint dwGeneralCfg;
        public uint dwGeneralInfo;
    }
}
