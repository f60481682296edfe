namespace EcEniEngine
{
    /// <summary>
    /// Group settings kept by the head slave of a group: size, place in the process image,
    /// master sync unit, task and Hot Connect identification.
    /// </summary>
    public class EcConfigSlaveGroupSettings
    {
        /// <summary>
        /// Number of slaves of the group, head included; 0 when the slave heads no group.
        /// </summary>
        public uint GroupMemberCnt { get; set; }
        public bool PinGroup { get; set; }
        public bool UseSeperateInOutOffset { get; set; }
        public uint PdiOffset { get; set; }
        public uint? PdiInOffset { get; set; }
        public uint? PdiOutOffset { get; set; }
        public ushort MsuId { get; set; }
        public ushort TaskId { get; set; }
        public string Name { get; set; }
        public EcConfigHotConnectGroupSettings HotConnectGroupSettings { get; set; }

        public void Reset()
        {
            GroupMemberCnt = 0;
            PinGroup = false;
            UseSeperateInOutOffset = false;
            PdiOffset = 0;
            PdiInOffset = null;
            PdiOutOffset = null;
            MsuId = 0;
            TaskId = 0;
            Name = null;
            HotConnectGroupSettings = null;
        }
    }
}
