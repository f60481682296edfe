namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block3118
{
    /// <summary>
    /// One referenced block of an SDB 3118: its number, the slot and rack of its processor and
    /// its time stamp.
    /// </summary>
    internal class VPSdb3118SdbInfo
    {
        public short SdbId { get; set; }

        public byte Slot { get; set; }

        public byte Rack { get; set; }

        public S7TimeStamp TimeStamp { get; set; }

        public string ToExtendedString()
        {
            return string.Format("SDB {0}: Rack {1}, Slot {2}, {3}", SdbId, Rack, Slot, TimeStamp?.ToExtendedString());
        }
    }
}
