using System.Linq;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators
{
    /// <summary>
    /// Common part of every block build: the 36-byte header with the section lengths in bytes 30
    /// to 35 (component data, reserved, parameter data, each high byte first).
    /// </summary>
    public static class VPBaseCreatorSdb
    {
        /// <summary>
        /// Returns the header bytes only; the creators append the sections and patch the lengths.
        /// </summary>
        public static byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb)
        {
            var header = sdb.SystemBlockHeader;
            var binary = header.CreateBinaryStream();
            WriteUShort(binary, 30, header.ByteLenghtComponentsData);
            WriteUShort(binary, 32, header.ByteLenghtReserved);
            WriteUShort(binary, 34, header.ByteLenghtParameterData);
            return binary;
        }

        /// <summary>
        /// The whole block for types without an own creator: header, parameter groups, component
        /// data and trail, with all lengths set.
        /// </summary>
        internal static byte[] CreateDefaultBinaryStream(IVPS7SystemDataBlock sdb)
        {
            var parameters = sdb.ParameterBlock.CreateBinaryStream() ?? new byte[0];
            var components = sdb.ComponentBlock.ComponentInfoStream ?? new byte[0];
            sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort)parameters.Length;
            sdb.SystemBlockHeader.ByteLenghtComponentsData = (ushort)components.Length;
            sdb.TrailBlock.Version = sdb.Version;
            var binary = GeneralFunctions.AddByteArray(new[] { CreateBinaryStream(sdb), parameters, components, sdb.TrailBlock.CreateBinaryStream() });
            return SetTotalLength(sdb, binary);
        }

        /// <summary>
        /// Writes the total length into bytes 8 to 11 and the header, and keeps the stream.
        /// </summary>
        internal static byte[] SetTotalLength(IVPS7SystemDataBlock sdb, byte[] binary)
        {
            ByteHelper.Instance.Integer0 = binary.Length;
            binary[8] = ByteHelper.Instance.Byte3;
            binary[9] = ByteHelper.Instance.Byte2;
            binary[10] = ByteHelper.Instance.Byte1;
            binary[11] = ByteHelper.Instance.Byte0;
            sdb.SystemBlockHeader.ByteLenght = binary.Length;
            sdb.Stream = binary;
            return binary;
        }

        private static void WriteUShort(byte[] binary, int position, ushort value)
        {
            ByteHelper.Instance.UShort0 = value;
            binary[position] = ByteHelper.Instance.Byte1;
            binary[position + 1] = ByteHelper.Instance.Byte0;
        }
    }
}
