/*
 * Holds one byte of a hex view: its stream position, its value, region flags and a difference
 * flag.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    public class VPSdbHexItem
    {
        public long Position { get; set; }

        public bool IsDifferent { get; set; }

        public bool IsHeaderItem { get; set; }

        public byte Byte { get; set; }
        public string ByteText
        {
            get
            {
                // This is the two-digit uppercase hex form of the byte, for example 10 gives "0A".
                return string.Format("{0:X2}",Byte);
            }
        }
        public bool IsParameterItem { get; set; }
        public bool IsComponentItem { get; set; }
    }
}
