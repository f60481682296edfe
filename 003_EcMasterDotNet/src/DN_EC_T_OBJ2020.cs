namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_OBJ2020; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Master object 0x2020 (master parameters).
    /// </summary>
    public class DN_EC_T_OBJ2020
    {
        public ushort wSubIndex0;
        public uint dwApplicationVersion;
        public uint dwMasterVersion;
        public uint dwMaxSlavesProcessedPerCycle;
        public uint dwEcatCmdTimeout;
        public uint dwEcatCmdMaxRetries;
        public uint dwBusCycleTimeUsec;
        public uint dwEoeTimeout;
        public uint dwFoeBusyTimeout;
        public uint dwMaxAcycFramesQueued;
        public uint dwMaxAcycCmdsPerFrame;
        public uint dwMaxBusSlave;
        public uint dwStateChangeDebug;
        public string szDriverIdent;
        public bool bPollingModeActive;
        public bool bAllocSendFrameActive;
    }
}
