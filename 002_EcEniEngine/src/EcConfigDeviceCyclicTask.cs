namespace EcEniEngine
{
    /// <summary>
    /// A cyclic task of the master; without cycle time it runs with the device cycle time.
    /// </summary>
    public class EcConfigDeviceCyclicTask
    {
        public string TaskId { get; set; }
        public string Comment { get; set; }
        public uint? CycleTime { get; set; }
    }
}
