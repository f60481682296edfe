using System;
using System.Linq;
using System.Text;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Closing 36 bytes of a system data block: copy info, version, trail type, version info and,
    /// when WithStep7String is set, the producer text of the block's PG format.
    /// </summary>
    public class VPSDBTrailBlock : VPS7SystemDataSubBlock, IVPSDBTrailBlock
    {
        public const int TRAILLENGHT = 36;

        private const int VERSIONINFOLENGHT = 8;

        public enum VPTrailTypes : byte
        {
            None = 0,
            Original = 1,
            Sdb0003Trail = 2,
            NetronTrailType = 3,
            Unused = 0xFF
        }

        public VPSDBTrailBlock(IVPS7SystemDataBlock owner)
        {
            Owner = owner;
        }

        public byte[] TrailStream { get; set; }

        public int Version { get; set; }

        public bool WithStep7String { get; set; }

        public VPTrailTypes TrailType { get; set; }

        public byte CopyInfo { get; set; }

        public byte[] VersionInfoStream { get; set; } = new byte[VERSIONINFOLENGHT];

        public string VersionInfo => BitConverter.ToString(VersionInfoStream ?? new byte[0]);

        /// <summary>
        /// Layout: copy info, version, trail type, a zero byte, eight bytes version info, then the
        /// producer text (ASCII) padded with zeros up to 36 bytes.
        /// </summary>
        public byte[] CreateBinaryStream()
        {
            var binary = new VPBinary();
            binary.AppendByte(CopyInfo);
            binary.AppendByte((byte)Version);
            binary.AppendByte((byte)TrailType);
            binary.AppendByte(0);
            binary.AppendBytes((VersionInfoStream ?? new byte[0]).Concat(new byte[VERSIONINFOLENGHT]).Take(VERSIONINFOLENGHT).ToArray());
            var text = WithStep7String ? Encoding.ASCII.GetBytes(Owner?.PgFormat?.Producer ?? string.Empty) : new byte[0];
            binary.AppendBytes(text.Concat(new byte[TRAILLENGHT]).Take(TRAILLENGHT - binary.Bytes.Length).ToArray());
            TrailStream = binary.Bytes;
            return TrailStream;
        }

        public override byte[] CreateBinary()
        {
            Binary = new VPBinary();
            Binary.AppendBytes(CreateBinaryStream());
            return Binary.Bytes;
        }

        public bool ExtractBinaryStream(byte[] stream)
        {
            if (!LoadBinaryStream(stream) || TrailStream.Length < 4 + VERSIONINFOLENGHT)
            {
                return false;
            }
            CopyInfo = TrailStream[0];
            Version = TrailStream[1];
            TrailType = (VPTrailTypes)TrailStream[2];
            VersionInfoStream = TrailStream.Skip(4).Take(VERSIONINFOLENGHT).ToArray();
            WithStep7String = TrailStream.Skip(4 + VERSIONINFOLENGHT).Any(b => b != 0);
            return true;
        }

        /// <summary>
        /// The trail is everything after header, parameter and component data.
        /// </summary>
        public bool LoadBinaryStream(byte[] stream)
        {
            var header = Owner?.SystemBlockHeader;
            if (stream == null || header == null)
            {
                return false;
            }
            var start = S7Block.S7BlockHeader.HEADERLENGHT + header.ByteLenghtParameterData + header.ByteLenghtComponentsData;
            if (stream.Length < start)
            {
                return false;
            }
            TrailStream = stream.Skip(start).ToArray();
            return true;
        }
    }
}
