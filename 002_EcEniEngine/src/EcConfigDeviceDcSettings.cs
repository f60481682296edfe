namespace EcEniEngine
{
    /// <summary>
    /// Distributed clock settings of the master.
    /// </summary>
    public class EcConfigDeviceDcSettings
    {
        public enum EDcMode
        {
            /// <summary>The bus time follows the master time (default).</summary>
            EDcModeBusShift,
            /// <summary>The master time follows the reference clock.</summary>
            EDcModeMasterShift,
            /// <summary>The reference clock follows an external clock (slave).</summary>
            EDcModeExternalSync
        }

        public EcConfigDeviceDcSettings()
        {
            DcSupported = true;
        }

        public EDcMode DcMode { get; set; }
        public bool ContinuousRunTimeMeasuring { get; set; }
        public bool SyncWindowMonitoring { get; set; }
        public bool SystemTime64Bit { get; set; }
        public uint ExternalSyncSlaveAddress { get; set; }
        public bool DcSupported { get; set; }
    }
}
