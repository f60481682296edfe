namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_OBJ2002; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Master object 0x2002 (bus diagnosis).
    /// </summary>
    public class DN_EC_T_OBJ2002
    {
        public ushort wSubIndex0;
        public uint dwCRC32ConfigCheckSum;
        public uint dwNumSlavesFound;
        public uint dwNumDCSlavesFound;
        public uint dwNumCfgSlaves;
        public uint dwNumMbxSlaves;
        public uint dwTXFrames;
        public uint dwRXFrames;
        public uint dwLostFrames;
        public uint dwCyclicFrames;
        public uint dwCyclicDatagrams;
        public uint dwAcyclicFrames;
        public uint dwAcyclicDatagrams;
        public uint dwClearCounters;
    }
}
