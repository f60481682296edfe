using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators
{
    /// <summary>
    /// Builds the binary form of a block by its type identifier: the built-in creators first, then
    /// the registered ones (fieldbus parts), else the default layout.
    /// </summary>
    public static class VPCreatorFactory
    {
        private static readonly List<IVPSdbCreator> Creators = new List<IVPSdbCreator>();

        /// <summary>
        /// The last registered creator is asked first; a creator is registered once.
        /// </summary>
        public static bool RegisterCreator(IVPSdbCreator creator)
        {
            if (Creators.Contains(creator)) return false;
            Creators.Insert(0, creator);
            return true;
        }

        public static byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb)
        {
            byte[] binary;
            switch (sdb.TypeIdentifier)
            {
                case BlockInfo.HardwareIndirectTopology:
                    binary = VPCreatorSdb0003.CreateBinaryStream(sdb);
                    break;
                case BlockInfo.HardwareIP:
                    binary = VPCreatorSdb0004.CreateBinaryStream(sdb);
                    break;
                default:
                    var creator = Creators.Find(item => item.CanCreate(sdb.TypeIdentifier));
                    binary = creator != null ? creator.CreateBinaryStream(sdb) : VPBaseCreatorSdb.CreateDefaultBinaryStream(sdb);
                    break;
            }
            StampTypeIdentifier(sdb, binary);
            return binary;
        }

        /// <summary>
        /// A block whose parameter data starts with an extension header gets its type identifier
        /// written there, so that the parsers find the block type again when it is read back.
        /// </summary>
        private static void StampTypeIdentifier(IVPS7SystemDataBlock sdb, byte[] binary)
        {
            var start = S7Block.S7BlockHeader.HEADERLENGHT;
            var offset = start;
            if (binary == null || !new VPS7SdbExtensionComponentHeader().ExtractBinaryStream(binary, ref offset))
            {
                return;
            }
            VPSystem.VPFunctions.ByteHelper.Instance.UShort0 = (ushort)sdb.TypeIdentifier;
            binary[start + VPS7SdbExtensionComponentHeader.TYPEIDENTIFIEROFFSET] = VPSystem.VPFunctions.ByteHelper.Instance.Byte1;
            binary[start + VPS7SdbExtensionComponentHeader.TYPEIDENTIFIEROFFSET + 1] = VPSystem.VPFunctions.ByteHelper.Instance.Byte0;
        }
    }
}
