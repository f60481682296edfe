using System.Text;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// Block of a SDB 2002. Each block starts with its id and its total length, two bytes each,
    /// low byte first; blocks of unknown id are kept as read.
    /// </summary>
    internal class VPSdb2002BaseBlock : VPS7SystemDataSubBlock
    {
        public int BlockId { get; set; }

        public byte[] Bytes => Binary?.Bytes;

        /// <summary>
        /// Reads id and length at pos, keeps the block's bytes and returns the position after the
        /// block; a zero or too large length keeps the position, so the caller stops there.
        /// </summary>
        public virtual int ExtractBinaryStream(byte[] stream, int pos)
        {
            if (stream == null || pos + 4 > stream.Length)
                return pos;

            BlockId = ByteHelper.Instance.MakeUShort(stream[pos], stream[pos + 1]);
            int length = ByteHelper.Instance.MakeUShort(stream[pos + 2], stream[pos + 3]);
            if (length == 0 || pos + length > stream.Length)
                return pos;

            Binary = new VPBinary { Bytes = ByteHelper.GetBytes(stream, pos, length) };
            return pos + length;
        }

        /// <summary>
        /// A sub-block: id and data length, two bytes each and low byte first, then the data.
        /// </summary>
        protected static byte[] CreateSubBlock(ushort subBlockId, params byte[] data)
        {
            var subBlock = new VPBinary();
            subBlock.AppendTwoBytesRev(subBlockId);
            subBlock.AppendTwoBytesRev((ushort)data.Length);
            subBlock.AppendBytes(data);
            return subBlock.Bytes;
        }

        public virtual string ToExtendedString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(GetType().ToString());
            builder.AppendLine("*********************************************************************************");
            builder.AppendFormat("Block Id: 0x{0:X4}, Länge - {1} - 0x{1:X4} Bytes", BlockId, Length);
            builder.AppendLine();
            builder.AppendLine(VPBaseInformationSdb.CreateStreamString(Bytes ?? new byte[0], false));
            return builder.ToString();
        }
    }
}
