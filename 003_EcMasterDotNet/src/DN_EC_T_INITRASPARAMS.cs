namespace EcMasterDotNet
{
    /// <summary>
    /// Connection to a RAS server. Zero cycle time and watchdog values take the wrapper's
    /// defaults; abyIpAddr holds the 4 address bytes.
    /// </summary>
    public class DN_EC_T_INITRASPARAMS
    {
        public byte[] abyIpAddr;
        public ushort wPort;
        public uint dwCycleTime;
        public uint dwWatchDog;
        public uint dwWDTOLimit;
        public ulong qwOemKey;
        public DN_EC_LOG_LEVEL dwLogLevel;
    }
}
