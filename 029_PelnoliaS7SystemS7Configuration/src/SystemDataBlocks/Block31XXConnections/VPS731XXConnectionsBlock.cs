/*
 * Serializes a list of connection nodes into a system data block byte stream and parses the same
 * connection layout back into nodes. CreateBinaryStream starts from the base block bytes and
 * builds the parameter data: an extension header, then the connection table from
 * CreateParameterData. It appends the parameter data and the trail block, then patches two length
 * fields in the stream. It also writes lengths, streams and the trail block back onto the passed
 * sdb, so the block object and the returned bytes stay in step. ExtractBinaryStream reads the
 * header and connection table back, one sub-block per connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block31XXConnections
{
    // ReSharper disable once InconsistentNaming
    internal static class VPS731XXConnectionsBlock
    {
        // ReSharper disable once UnusedMember.Local
        private const uint BLOCK_IDENTIFIER = 0x03000600;

        /// <summary>
        /// The sequence must have at least one node, because First() throws on an empty one; only
        /// the first node's slot feeds the header.
        /// </summary>
        public static byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb,
                                                IEnumerable<IVPConnectionNode> connectionNodes,
                                                uint sdbTypeContentPattern)
        {
            var byteStream = VPBaseCreatorSdb.CreateBinaryStream(sdb);

            var cpSlotNumber = (byte)connectionNodes.First().CpSlotNumber;
            // Slot numbers above 100 are shifted down by 100, so 102 becomes 2, and 7 stays 7.
            if (cpSlotNumber > 100) cpSlotNumber -= 100;

            var extHeader = new VPS7SdbExtensionComponentHeader
            {
                CpTypeIdentifier = 44251,
                SdbRawTypeIdentifier = (int) sdbTypeContentPattern,
                StateByte = 0x01,
                SlotNumberCp = 0x00,
                KBusAddress = cpSlotNumber
            };

            // The header's binary comes first, and the connection table is appended directly after
            // it.
            var parameterData = extHeader.CreateBinary(null);
            parameterData = GeneralFunctions.AddByteArray(parameterData, CreateParameterData(connectionNodes));

            sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort) parameterData.Length;
            sdb.ParameterBlock.ParameterStream = parameterData;

            // ReSharper disable once RedundantCast
            ByteHelper.Instance.UShort0 = (ushort)parameterData.Length;
            // The parameter length goes into stream bytes 34 and 35, Byte1 first and Byte0 second.
            byteStream[34] = ByteHelper.Instance.Byte1;
            byteStream[35] = ByteHelper.Instance.Byte0;

            byteStream = GeneralFunctions.AddByteArray(byteStream, parameterData);

            sdb.TrailBlock.WithStep7String = false;
            sdb.TrailBlock.TrailStream = sdb.TrailBlock.CreateBinaryStream();
            byteStream = GeneralFunctions.AddByteArray(byteStream, sdb.TrailBlock.TrailStream);

            // The total length is set only after the parameter data and trail are appended, so it
            // covers the whole stream; it goes into bytes 8 to 11, Byte3 first down to Byte0.
            ByteHelper.Instance.Integer0 = byteStream.Length;
            byteStream[8] = ByteHelper.Instance.Byte3;
            byteStream[9] = ByteHelper.Instance.Byte2;
            byteStream[10] = ByteHelper.Instance.Byte1;
            byteStream[11] = ByteHelper.Instance.Byte0;

            sdb.Header.ByteLenght = byteStream.Length;
            sdb.Stream = byteStream;

            return byteStream;
        }

        /// <summary>
        /// Table layout: the four identifier bytes, one byte for the connection count, one zero
        /// byte, then one sub-block per node in enumeration order. The node sequence is enumerated
        /// more than once here.
        /// </summary>
        private static byte[] CreateParameterData(IEnumerable<IVPConnectionNode> connectionNodes)
        {
            var bin = new VPBinary();

            bin.AppendBytes(new byte[] { 0x03, 0x00, 0x06, 0x00 });
            // The count is stored as a single byte.
            bin.AppendByte((byte) connectionNodes.Count());
            bin.AppendByte(0);

            foreach (var pck in connectionNodes.Select(conn => new VPS731XXConnectionsSubBlock(conn)))
            {
                bin.AppendBytes(pck.CreateBinary());
            }

            // A fixed five-byte tail is appended only when there is exactly one connection.
            if (connectionNodes.Count() == 1) bin.AppendBytes(new byte[] { 0xFE, 0x00, 0x05, 0x00, 0x00 });

            return bin.Bytes;
        }

        /// <summary>
        /// This is an iterator, so nothing is parsed and no exception is thrown until the result is
        /// enumerated. pos is shared by ref with the header and sub-block readers.
        /// </summary>
        public static IEnumerable<IVPConnectionNode> ExtractBinaryStream(byte[] stream)
        {
            var pos = 0;
            new VPS7SdbExtensionComponentHeader().ExtractBinaryStream(stream, ref pos);

            // The pre-increments read four consecutive bytes and leave pos on the last identifier
            // byte.
            if (0x03000600 !=
                ByteHelper.Instance.MakeUInt32Rev(stream[pos], stream[++pos], stream[++pos], stream[++pos]))
            {
                throw new System.Exception("Unexpected block identifier!");
            }

            // The next byte is the count. The two increments after it skip the zero byte and move
            // to the first sub-block.
            var numOfConnections = stream[++pos];
            ++pos;
            ++pos;

            for (int i = 0; i < numOfConnections;i++ )
            {
                yield return new VPS731XXConnectionsSubBlock().ExtractBinaryStream(stream, ref pos);
                // This moves one byte past where the sub-block reader leaves pos, so the next read
                // starts at the following sub-block.
                ++pos;
            }
        }
    }
}
