using System.Linq;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Sub-block of an SDB 3100: identifier and byte count of the whole sub-block (each two bytes,
    /// high byte first), then the content. An unknown sub-block keeps its bytes only.
    /// </summary>
    public class VPS7Sdb3100SubBlock
    {
        public const int SUBBLOCKHEADERLENGHT = 4;

        public ushort Identifier { get; set; }

        public ushort CountOfBytes { get; set; }

        public byte[] Bytes { get; set; } = new byte[0];

        public void ParseHeader(byte[] data, int index)
        {
            Identifier = 0;
            CountOfBytes = 0;
            if (data == null || index + SUBBLOCKHEADERLENGHT > data.Length) return;
            Identifier = ByteHelper.Instance.MakeUShortRev(data[index], data[index + 1]);
            CountOfBytes = ByteHelper.Instance.MakeUShortRev(data[index + 2], data[index + 3]);
        }

        /// <summary>
        /// Reads the sub-block at index and moves index behind it.
        /// </summary>
        public bool ExtractBinaryStream(byte[] data, ref int index)
        {
            ParseHeader(data, index);
            if (CountOfBytes < SUBBLOCKHEADERLENGHT || index + CountOfBytes > data.Length) return false;
            Bytes = ByteHelper.GetBytes(data, index, CountOfBytes);
            ExtractContent(Bytes.Skip(SUBBLOCKHEADERLENGHT).ToArray());
            index += CountOfBytes;
            return true;
        }

        public byte[] CreateBinary()
        {
            var content = CreateContent();
            CountOfBytes = (ushort)(SUBBLOCKHEADERLENGHT + content.Length);
            var binary = new VPBinary();
            binary.AppendTwoBytes(Identifier);
            binary.AppendTwoBytes(CountOfBytes);
            binary.AppendBytes(content);
            Bytes = binary.Bytes;
            return Bytes;
        }

        protected virtual void ExtractContent(byte[] content)
        {
        }

        protected virtual byte[] CreateContent()
        {
            return Bytes.Skip(SUBBLOCKHEADERLENGHT).ToArray();
        }
    }
}
