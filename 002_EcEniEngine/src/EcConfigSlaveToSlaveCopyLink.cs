namespace EcEniEngine
{
    /// <summary>
    /// A copy of input bits of a slave to output bits of another slave done by the master each cycle.
    /// Offsets are relative to the slaves' sync unit data.
    /// </summary>
    public class EcConfigSlaveToSlaveCopyLink
    {
        public EcConfigSlaveToSlaveCopyLink(EcConfigSlave src)
        {
            Src = src;
        }

        public EcConfigSlave Src { get; private set; }
        public uint DstSlavePhysAddr { get; set; }
        public uint SrcBitOffs { get; set; }
        public uint DstBitOffs { get; set; }
        public uint BitSize { get; set; }
        public bool ReadOnly { get; set; }
    }
}
