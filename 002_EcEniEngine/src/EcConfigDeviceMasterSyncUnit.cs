namespace EcEniEngine
{
    /// <summary>
    /// A master sync unit defined by the user: a part of the process image exchanged by its own
    /// commands, optionally at fixed byte offsets.
    /// </summary>
    public class EcConfigDeviceMasterSyncUnit
    {
        public ushort SyncUnitId { get; set; }
        public string TaskId { get; set; }
        public string Name { get; set; }
        public bool UseFixedOffsets { get; set; }
        public uint InputOffset { get; set; }
        public uint OutputOffset { get; set; }
    }
}
