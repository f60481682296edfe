namespace EcEniEngine
{
    /// <summary>
    /// Assignment of a slave sync unit to a master sync unit.
    /// </summary>
    public class EcConfigDeviceSyncUnitPair
    {
        public uint SyncUnit { get; set; }
        public uint SlaveAddress { get; set; }
        public int SlaveSu { get; set; }
    }
}
