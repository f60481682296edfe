namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_INIT_MASTER_PARMS; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// dwSize and the log callback are filled in on the way to the native side.
    /// </summary>
    public class DN_EC_T_INIT_MASTER_PARMS
    {
        public uint dwSignature;
        public DN_EC_T_LINK_PARMS oLinkParms;
        public DN_EC_T_LINK_PARMS oLinkParmsRed;
        public uint dwBusCycleTimeUsec;
        public uint dwMaxBusSlaves;
        public uint dwMaxAcycFramesQueued;
        public uint dwAdditionalEoEEndpoints;
        public uint dwMaxAcycBytesPerCycle;
        public uint dwMaxAcycFramesPerCycle;
        public uint dwMaxAcycCmdsPerCycle;
        public uint dwMaxSlavesProcessedPerCycle;
        public uint dwEcatCmdMaxRetries;
        public uint dwEcatCmdTimeout;
        public uint dwEoETimeout;
        public uint dwFoEBusyTimeout;
        public bool bVLANEnable;
        public ushort wVLANId;
        public byte byVLANPrio;
        public DN_EC_LOG_LEVEL dwLogLevel;
        public bool bLogToLinkLayer;
    }
}
