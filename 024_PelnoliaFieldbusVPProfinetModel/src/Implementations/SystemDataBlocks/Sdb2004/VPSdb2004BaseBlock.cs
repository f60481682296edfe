using System.Text;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004
{
    /// <summary>
    /// Block of a SDB 2004, framed like the SDB 2003 parts (length, version, two reserved bytes);
    /// a block read from a SDB is written back with the body it was read with.
    /// </summary>
    internal class VPSdb2004BaseBlock : VPSdb2003BaseSubBlock
    {
        /// <summary> Bytes after the four-byte header and the two reserved bytes. </summary>
        public byte[] Body { get; set; } = new byte[0];

        public VPSdb2004BaseBlock()
        {
            BlockVersionMajor = 1;
            BlockVersionMinor = 0;
        }

        public override byte[] CreateBinary()
        {
            CreateBinaryDefault();
            Binary.AppendTwoBytes(0x0000);
            Binary.AppendByte(BlockVersionMajor);
            Binary.AppendByte(BlockVersionMinor);
            Binary.AppendZeroBytes(2);
            Binary.AppendBytes(CreateBody());
            Binary.InsertTwoBytes(0, Binary.Length);
            return Bytes;
        }

        /// <summary> The block's content after the header. </summary>
        protected virtual byte[] CreateBody()
        {
            return Body;
        }

        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            var next = base.ExtractBinaryStream(stream, pos);
            if (next - pos < 6)
                return next;

            BlockVersionMajor = stream[pos + 2];
            BlockVersionMinor = stream[pos + 3];
            Body = Pelnolia.VPSystem.VPFunctions.ByteHelper.GetBytes(stream, pos + 6, next - pos - 6);
            return next;
        }

        public override string ToExtendedString()
        {
            var builder = new StringBuilder(base.ToExtendedString());
            builder.AppendLine(string.Format("Block Version: {0}.{1}", BlockVersionMajor, BlockVersionMinor));
            return builder.ToString();
        }
    }
}
