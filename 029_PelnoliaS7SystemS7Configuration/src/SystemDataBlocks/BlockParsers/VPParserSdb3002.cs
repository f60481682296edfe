/*
 * Decodes the parameter stream of a 3002 system data block into a list of local and remote subnet
 * definitions. The shared base parser runs first to fill the block's parameter stream. An
 * extension header is then read, and the rest is walked as length-prefixed elements, each
 * classified by its second byte. Separate local and remote counters are kept alongside the list.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers
{
    using System.Collections.Generic;
    using global::Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block3002;
    using global::Pelnolia.VPSystem.VPManagement.Logging;
    using global::Pelnolia.VPSystem.VPTypes;

    internal class VPParserSdb3002 : IVPSdbParser
    {
        #region IVPSdbParser Members

        /// <summary>
        /// Single shared instance; the parser keeps no per-call state, so one object serves every
        /// block.
        /// </summary>
        public static VPParserSdb3002 Instance = new VPParserSdb3002();

        /// <summary>
        /// Matches only blocks whose TypeIdentifier is exactly 3002.
        /// </summary>
        public bool CanParse(IVPS7SystemDataBlock sdb)
        {
            if (sdb.TypeIdentifier == 3002)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null result means the input is not a 3002 block; otherwise the new block keeps the
        /// default block's Identifier and is parsed only when a Stream is present.
        /// </summary>
        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (this.CanParse(defaultSdb))
            {
                var sdb = new VPS7SystemDataBlock3002((ushort)defaultSdb.Identifier);
                if (defaultSdb.Stream != null)
                {
                    this.ExtractBinaryStream(defaultSdb.Stream, sdb);
                }

                return sdb;
            }

            return null;
        }

        public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
        {
            var typedSdb = sdb as VPS7SystemDataBlock3002;
            // The base parser runs before the typed check because it fills
            // ParameterBlock.ParameterStream, which the rest of this method reads; a block of
            // another type still gets this base parse and a true result.
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
            if (typedSdb != null && sdb.ParameterBlock.ParameterStream != null)
            {
                var stream3002 = sdb.ParameterBlock.ParameterStream;
                var pos = 0;
                typedSdb.SubNetDefinitions = new List<VPSdb3002SubNetDefinition>();

                // general Extension Header
                typedSdb.ExtensionHeader = new VPS7SdbExtensionComponentHeader();
                // Advances pos past the header, so the element walk starts on the first element's
                // length byte.
                typedSdb.ExtensionHeader.ExtractBinaryStream(stream3002, ref pos);

                // Reset so the counters reflect only the elements found in this pass.
                typedSdb.LocalSubNetCount = 0;
                typedSdb.RemoteSubNetCount = 0;
                while (pos < stream3002.Length)
                {
                    // Length of element
                    byte length = stream3002[pos];
                    // A zero length would never advance pos, and a missing type byte leaves
                    // nothing to classify, so either one ends the walk.
                    if (length == 0 || pos + 1 >= stream3002.Length)
                    {
                        break;
                    }

                    // VP_BLOCKID_TYPE
                    var type = (VPS7SystemDataBlock3002.EVPBlockIdTypes)stream3002[pos + 1];
                    switch (type)
                    {
                        case VPS7SystemDataBlock3002.EVPBlockIdTypes.LocalPortId:
                            var localInterface = new VPSdb3002SubNetDefinition { SubNetType = EVPSubNetTypes.Local };

                            // SubnetID combined Bytes 08-15
                            localInterface.SubNetIdHigh = (stream3002[pos + 4] << 8) + stream3002[pos + 5];
                            localInterface.SubNetIdLow = (stream3002[pos + 8] << 8) + stream3002[pos + 9];

                            // 0B DeviceIdType
                            // 0C Port-No
                            localInterface.DeviceIdType = stream3002[pos + 11];
                            localInterface.PortNo = stream3002[pos + 12];

                            typedSdb.LocalSubNetCount++;
                            typedSdb.SubNetDefinitions.Add(localInterface);
                            break;

                        case VPS7SystemDataBlock3002.EVPBlockIdTypes.RemotePortId:
                            var remoteInterface = new VPSdb3002SubNetDefinition { SubNetType = EVPSubNetTypes.Remote };

                            // SubnetID combined Bytes 08-15
                            remoteInterface.SubNetIdHigh = (stream3002[pos + 4] << 8) + stream3002[pos + 5];
                            remoteInterface.SubNetIdLow = (stream3002[pos + 8] << 8) + stream3002[pos + 9];
                            remoteInterface.DeviceIdType = stream3002[pos + 11];
                            remoteInterface.BusIdent = stream3002[pos + 16];
                            // The byte at offset 12 is stored in a different field depending on
                            // BusType.
                            switch (remoteInterface.BusType)
                            {
                                case EVPSubNetBusTypes.CP:
                                    // The byte holds the rack in its top three bits and the slot
                                    // in the low five; for example, 0x43 gives rack 2 and slot 3.
                                    remoteInterface.BusCpRack = stream3002[pos + 12] >> 5;
                                    remoteInterface.BusCpSlot = stream3002[pos + 12] & 0x1F;
                                    break;

                                case (EVPSubNetBusTypes.ProfiNet):
                                case (EVPSubNetBusTypes.EthernetIndustrial):
                                    remoteInterface.BusAddress = stream3002[pos + 12];
                                    break;

                                default:
                                    remoteInterface.BusUnknownAddress = stream3002[pos + 12];
                                    break;
                            }

                            typedSdb.RemoteSubNetCount++;
                            typedSdb.SubNetDefinitions.Add(remoteInterface);
                            break;

                        default:
                            // Abort
                            pos = stream3002.Length;
                            break;
                    }

                    // An element's first byte is its whole length, so adding it lands on the next
                    // element's length byte.
                    pos += length;
                }
            }

            return true;
        }

        #endregion IVPSdbParser Members
    }
}
