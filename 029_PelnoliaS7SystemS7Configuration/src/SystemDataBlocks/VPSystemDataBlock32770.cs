using System.Linq;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// One piece of an archived file, as VPSdb32770Container splits it. The component data holds
    /// four reserved bytes, the length of the piece (4 bytes, high byte first) and the piece.
    /// </summary>
    public class VPSystemDataBlock32770 : VPS7SystemDataBlock
    {
        public VPSystemDataBlock32770()
            : base(0x0B, 32770, 32770, 0)
        {
        }

        public VPSystemDataBlock32770(ushort blockNumber, byte[] fileByteArray, IVPItemOwner owner, string fileName)
            : base(owner, null, null, 0x0B, blockNumber, 32770, 0)
        {
            FileByteArray = fileByteArray;
            ArchiveFileName = fileName;
        }

        public string ArchiveFileName { get; set; }

        public byte[] FileByteArray { get; set; }

        public override byte[] CreateBinaryStream()
        {
            var data = FileByteArray ?? new byte[0];
            var length = new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length };
            ComponentBlock.ComponentInfoStream = new byte[4].Concat(length).Concat(data).ToArray();
            return base.CreateBinaryStream();
        }
    }
}
