namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_DC_CONFIGURE; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_DC_CONFIGURE
    {
        public uint dwClntId;
        public uint dwTimeout;
        public uint dwDevLimit;
        public uint dwSettleTime;
        public uint dwTotalBurstLength;
        public uint dwBurstBulk;
        public bool bBulkInLinkLayer;
        public bool bAcycDistributionDisabled;
        public uint dwDcStartTimeGrid;
        public bool bDcInitBeforeSlaveStateChange;
    }
}
