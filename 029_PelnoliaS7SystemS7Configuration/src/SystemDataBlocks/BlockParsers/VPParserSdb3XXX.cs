/*
 * Provides parsers for the 3107, 3003, 3119 and 3118 system data blocks, each matching one
 * TypeIdentifier. Each parser builds its typed block in CreateInstance and fills it in
 * ExtractBinaryStream, after the shared base parser has set up the parameter stream. The 3107 and
 * 3119 parsers hand the whole parameter stream to the shared connections decoder. The 3003 parser
 * walks runs of fixed-id connection blocks that follow an extension header. The 3118 parser reads
 * a counted table of per-processor entries with time stamps.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers
{
    using System;
    using System.Collections.Generic;
    using global::Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block31XXConnections;
    using global::Pelnolia.S7System.S7Connections.Model;
    using global::Pelnolia.VPSystem.VPObjects.VPConnections;
    using global::Pelnolia.VPSystem.VPTypes;

    internal class VPParserSdb3107 : IVPSdbParser
    {
        public static VPParserSdb3107 Instance = new VPParserSdb3107();

        #region IVPSdbParser Members

        public Boolean CanParse(IVPS7SystemDataBlock sdb)
        {
            if (sdb.TypeIdentifier == 3107)
            {
                return true;
            }

            return false;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            // A non-matching block yields null; otherwise the new block keeps the default block's
            // Identifier and is parsed only when a Stream is present.
            if (CanParse(defaultSdb))
            {
                var sdb = new VPS7SystemDataBlock3107((UInt16)defaultSdb.Identifier);
                if (defaultSdb.Stream != null)
                {
                    ExtractBinaryStream(defaultSdb.Stream, sdb);
                }

                return sdb;
            }

            return null;
        }

        public Boolean ExtractBinaryStream(Byte[] stream, IVPS7SystemDataBlock sdb)
        {
            var typedSdb = sdb as VPS7SystemDataBlock3107;
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
            if (typedSdb != null && sdb.ParameterBlock.ParameterStream != null)
            {
                // All connection decoding for 3107 is done by the shared decoder, which receives
                // the parameter stream rather than the raw stream passed in.
                typedSdb.Connections = VPS731XXConnectionsBlock.ExtractBinaryStream(sdb.ParameterBlock.ParameterStream);
            }

            return true;
        }

        #endregion IVPSdbParser Members
    }

    internal class VPParserSdb3003 : IVPSdbParser
    {
        #region IVPSdbParser Members

        /// <summary>
        /// Unlike the sibling parsers, this instance is typed as the interface, so callers see only
        /// IVPSdbParser members.
        /// </summary>
        public static IVPSdbParser Instance = new VPParserSdb3003();

        public Boolean CanParse(IVPS7SystemDataBlock sdb)
        {
            if (sdb.TypeIdentifier == 3003)
            {
                return true;
            }

            return false;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (CanParse(defaultSdb))
            {
                var sdb = new VPS7SystemDataBlock3003((UInt16)defaultSdb.Identifier);
                if (defaultSdb.Stream != null)
                {
                    ExtractBinaryStream(defaultSdb.Stream, sdb);
                }

                return sdb;
            }

            return null;
        }

        public Boolean ExtractBinaryStream(Byte[] stream, IVPS7SystemDataBlock sdb)
        {
            var typedSdb = sdb as VPS7SystemDataBlock3003;
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
            if (typedSdb != null && sdb.ParameterBlock.ParameterStream != null)
            {
                var stream3003 = sdb.ParameterBlock.ParameterStream;
                var pos = 0;
                // The header is parsed only to move pos past it; the header object itself is not
                // kept.
                new VPS7SdbExtensionComponentHeader().ExtractBinaryStream(sdb.ParameterBlock.ParameterStream, ref pos);
                // The local run uses block id 0x01 and is read first. The remote run uses id 0x07
                // and starts wherever the local run stopped, because both calls share pos by
                // reference.
                typedSdb.LocalConnections = ExtractConnections(stream3003, ref pos, 0x01, LocalConnectionBlockParser);
                typedSdb.RemoteConnections = ExtractConnections(stream3003, ref pos, 0x07, RemoteConnectionBlockParser);
            }

            return true;
        }

        private static IVPConnectionNode LocalConnectionBlockParser(byte[] stream, int pos)
        {
            // Returning null makes ExtractConnections step over each local block without adding
            // it, so LocalConnections holds no nodes.
            return null;
        }

        /// <summary>
        /// Reads fixed offsets from the start of one remote block: the active flag at 9, the
        /// connection id at 13, the device resource id and CP slot at 20 and 21, the IPv4 address
        /// at 24 to 27, and the endpoint resource id and CP slot at 30 and 31. Because pos is a
        /// value parameter, the caller's position does not change.
        /// </summary>
        private static IVPConnectionNode RemoteConnectionBlockParser(byte[] stream, int pos)
        {
            // Skip the call state block:
            // 0x2f indicates an connection being received / awaited
            // 0x2e is a mode to send request
            pos += 9;

            // is active (enabled)
            var activeFlag = stream[pos] == 0x01;

            // Another hw internal flag
            pos += 4;

            // Connection id
            var connectionId = stream[pos];

            // Skip the default plc connection block
            pos += 7;

            // Resource Id
            var defaultDeviceResourceId = stream[pos];
            // The pre-increment reads the byte right after the resource id and leaves pos on it,
            // so the later skips count from there.
            var defaultPlcCpSlot = stream[++pos];

            // Skip ip connection type
            pos += 3;

            // Endpoint
            var endpoint = ParseIpAddress(stream, ref pos);

            // Skip both ports
            pos += 2;

            // Resource Slot
            var endpointResourceId = stream[pos];
            // Same pre-increment pattern: the slot is the byte directly after the endpoint
            // resource id.
            var endpointCpSlot = stream[++pos];

            // The outer node holds the id, resource, slot and active flag; the endpoint's address,
            // resource and slot go on the nested remote node.
            var connection = new VPS7ConnectionNode
            {
                Id = connectionId,
                ResourceId = defaultDeviceResourceId,
                CpSlotNumber = defaultPlcCpSlot,
                IsActive = activeFlag,
                RemoteNode = new VPS7ConnectionNode
                {
                    Address = endpoint,
                    ResourceId = endpointResourceId,
                    CpSlotNumber = endpointCpSlot
                }
            };

            return connection;
        }

        /// <summary>
        /// Collects consecutive blocks whose first byte equals blockId and moves the caller's pos
        /// past each one. It stops at a different id, at the end of the stream, or at an unusable
        /// size byte.
        /// </summary>
        private static IEnumerable<IVPConnectionNode> ExtractConnections(
            byte[] stream, ref int pos, int blockId, Func<byte[], int, IVPConnectionNode> parseBlock)
        {
            var connections = new List<IVPConnectionNode>();

            // start sequence
            var nextBlockId = pos < stream.Length ? stream[pos] : (byte)0x00;

            // parse until stream end or not what we expect
            while (nextBlockId == blockId)
            {
                // The size byte sits at offset 3, so at least four bytes must remain.
                if (pos + 3 >= stream.Length)
                {
                    break;
                }

                var skipBlockSize = stream[pos + 3];
                // A zero size would loop on the same block forever, and a size that runs past the
                // end is not a whole block. For example, a block at 20 with size 48 is accepted
                // only if the stream has at least 68 bytes, and the next block then starts at 68.
                if (skipBlockSize == 0 || pos + skipBlockSize > stream.Length)
                {
                    break;
                }

                var connectionInfo = parseBlock(stream, pos);
                if (connectionInfo != null)
                {
                    connections.Add(connectionInfo);
                }

                // Move to next stream position
                pos += skipBlockSize;

                // Reaching the end yields id 0, which matches neither 0x01 nor 0x07, so the loop
                // ends.
                nextBlockId = pos >= stream.Length ? (byte)0x00 : stream[pos];
            }

            return connections;
        }

        private static String ParseIpAddress(IEnumerable<Byte> stream, ref Int32 pos)
        {
            // The four bytes are taken in stream order as an IPv4 address; for example, C0 A8 00
            // 01 becomes 192.168.0.1.
            String ipAddress = new System.Net.IPAddress(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(stream, pos), 4))).ToString();
            pos += 4;
            return ipAddress;
        }

        #endregion IVPSdbParser Members
    }

    internal class VPParserSdb3119 : IVPSdbParser
    {
        public static VPParserSdb3119 Instance = new VPParserSdb3119();

        #region IVPSdbParser Members

        public Boolean CanParse(IVPS7SystemDataBlock sdb)
        {
            if (sdb.TypeIdentifier == 3119)
            {
                return true;
            }

            return false;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (CanParse(defaultSdb))
            {
                var sdb = new VPS7SystemDataBlock3119((UInt16)defaultSdb.Identifier);
                if (defaultSdb.Stream != null)
                {
                    ExtractBinaryStream(defaultSdb.Stream, sdb);
                }

                return sdb;
            }

            return null;
        }

        public Boolean ExtractBinaryStream(Byte[] stream, IVPS7SystemDataBlock sdb)
        {
            var typedSdb = sdb as VPS7SystemDataBlock3119;
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
            if (typedSdb != null && sdb.ParameterBlock.ParameterStream != null)
            {
                // 3119 uses the same shared connections decoder as 3107.
                typedSdb.Connections = VPS731XXConnectionsBlock.ExtractBinaryStream(sdb.ParameterBlock.ParameterStream);
            }

            return true;
        }

        #endregion IVPSdbParser Members
    }

    internal class VPParserSdb3118 : IVPSdbParser
    {
        public static VPParserSdb3118 Instance = new VPParserSdb3118();

        #region IVPSdbParser Members

        public Boolean CanParse(IVPS7SystemDataBlock sdb)
        {
            if (sdb.TypeIdentifier == 3118)
            {
                return true;
            }

            return false;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (CanParse(defaultSdb))
            {
                var sdb = new VPS7SystemDataBlock3118((UInt16)defaultSdb.Identifier);
                if (defaultSdb.Stream != null)
                {
                    ExtractBinaryStream(defaultSdb.Stream, sdb);
                }

                return sdb;
            }

            return null;
        }

        public Boolean ExtractBinaryStream(Byte[] stream, IVPS7SystemDataBlock sdb)
        {
            var typedSdb = sdb as VPS7SystemDataBlock3118;
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
            if (typedSdb != null && sdb.ParameterBlock.ParameterStream != null)
            {
                var stream3118 = sdb.ParameterBlock.ParameterStream;
                var pos = 0;

                // Extension Header
                typedSdb.ExtensionHeader = new VPS7SdbExtensionComponentHeader();
                typedSdb.ExtensionHeader.ExtractBinaryStream(stream3118, ref pos);

                typedSdb.SdbInfos = new List<Block3118.VPSdb3118SdbInfo>();

                // A stream of 14 bytes or fewer leaves SdbInfos empty.
                if (stream3118.Length > 14)
                {
                    // pos always points at the last byte consumed: the first pair is read at pos
                    // and pos+1, and every later read pre-increments. The second value is read and
                    // then discarded; the third is the entry count.
                    var skipSdb3118Length = VPSystem.VPFunctions.ByteHelper.Instance.MakeShort(stream3118[pos], stream3118[++pos]);
                    VPSystem.VPFunctions.ByteHelper.Instance.MakeShort(stream3118[++pos], stream3118[++pos]);
                    var referencedExtensionDataLength = VPSystem.VPFunctions.ByteHelper.Instance.MakeShort(stream3118[++pos], stream3118[++pos]);

                    // Each entry takes 10 bytes, so the stream must hold count*10+20 bytes; for
                    // example, a count of 3 needs at least 50.
                    var defaultInstances = referencedExtensionDataLength * 10 + 20;
                    if (stream3118.Length >= defaultInstances)
                    {
                        var cpuCount = referencedExtensionDataLength;

                        // one 3118 section per processor
                        for (Int32 i = 0; i < cpuCount; ++i)
                        {
                            var info = new Block3118.VPSdb3118SdbInfo();

                            // Each entry is a two-byte id, then slot, rack and a six-byte time
                            // stamp, 10 bytes in all.
                            info.SdbId = VPSystem.VPFunctions.ByteHelper.Instance.MakeShortRev(stream3118[++pos], stream3118[++pos]);

                            info.Slot = stream3118[++pos];
                            info.Rack = stream3118[++pos];

                            // Time stamp
                            var browsingDataLength = VPSystem.VPFunctions.ByteHelper.GetBytes(stream3118, ++pos, 6);
                            // GetBytes receives pos by value and cannot move it, so adding 5 after
                            // the pre-increment leaves pos on the last time stamp byte, ready for
                            // the next entry's pre-increment.
                            pos += 5;
                            info.TimeStamp = new S7TimeStamp();
                            // Parse reads the time stamp from the start of the six-byte copy.
                            info.TimeStamp.Parse(browsingDataLength, 0);
                            typedSdb.SdbInfos.Add(info);
                        }
                    }
                }
            }

            return true;
        }

        #endregion IVPSdbParser Members
    }
}
