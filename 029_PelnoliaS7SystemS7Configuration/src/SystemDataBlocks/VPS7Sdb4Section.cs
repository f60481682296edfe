using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// One time stamp section of SDB 4: a 2-byte count (low byte first), then per block its
    /// number (high byte first) and the 6-byte time stamp of its code.
    /// </summary>
    internal class VPS7Sdb4Section : VPS7SystemDataSubBlock
    {
        private const int ENTRYLENGHT = 2 + S7TimeStamp.Timestamplenght;

        public IEnumerable<IVPS7SystemDataBlock> Blocks { get; set; }

        public byte[] Bytes => Binary?.Bytes ?? new byte[0];

        public override byte[] CreateBinary()
        {
            var blocks = (Blocks ?? Enumerable.Empty<IVPS7SystemDataBlock>()).ToList();
            Binary = new VPBinary();
            Binary.AppendByte((byte)blocks.Count);
            Binary.AppendByte((byte)(blocks.Count >> 8));
            foreach (var block in blocks)
            {
                Binary.AppendByte((byte)(block.Header.BlockNumber >> 8));
                Binary.AppendByte((byte)block.Header.BlockNumber);
                Binary.AppendBytes(block.Header.CodeTimeStamp.CreateStream());
            }
            return Binary.Bytes;
        }

        /// <summary>
        /// Reads from index + 1 on and leaves index on the last byte read, as the SDB 4 parser
        /// expects.
        /// </summary>
        public bool ExtractBinaryStream(byte[] stream, ref int index)
        {
            if (stream == null || index + 2 >= stream.Length)
            {
                return false;
            }
            var count = ByteHelper.Instance.MakeUShort(stream[index + 1], stream[index + 2]);
            var lenght = System.Math.Min(2 + count * ENTRYLENGHT, stream.Length - index - 1);
            Binary = new VPBinary();
            Binary.AppendBytes(ByteHelper.GetBytes(stream, index + 1, lenght));
            index += lenght;
            return true;
        }
    }
}
