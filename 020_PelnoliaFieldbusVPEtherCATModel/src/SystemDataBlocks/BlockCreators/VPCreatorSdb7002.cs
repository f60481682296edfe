/*
 * Serializes a type-7002 system data block in the same way as the other SDB creators, with two
 * additions. It forces the block and trail version to 2, and it derives the slave count and the
 * list of slave node IDs from the block's slaves before serializing. The extension header and the
 * first sub-block, fed the master element, form the parameter section. The trail block is
 * appended, and the section and total lengths are patched into fixed offsets of the stream, which
 * is also stored on the block.
 */
using System.Linq;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using S7Configuration = Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators
{
    internal class VPCreatorSdb7002 : IVPSdbCreator
    {
        public static VPCreatorSdb7002 Instance = new VPCreatorSdb7002();

        public bool CanCreate(int typeIdentifier)
        {
            if (typeIdentifier == VPS7SystemDataBlock7002.Sdb7002TypeIdentifier)
            {
                return true;
            }
            return false;
        }

        public byte[] CreateBinaryStream(S7Configuration.IVPS7SystemDataBlock sdb)
        {
            var binaryStream = VPBaseCreatorSdb.CreateBinaryStream(sdb);

            sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
            sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;

            var sdb7002 = sdb as VPS7SystemDataBlock7002;
            if (sdb7002 != null)
            {
                // Only a VPS7SystemDataBlock7002 gets version 2 here. For any other block the
                // trail keeps whatever version it already had.
                sdb7002.Version = 2;
                sdb.TrailBlock.Version = sdb7002.Version;

                #region General
                // Runs before any sub-block is serialized, so the count and identifiers on the
                // block are up to date when the stream is built.
                CreateGeneralInfos(sdb7002);
                #endregion

                var extParComponents = sdb7002.ExtensionHeader.CreateBinary(null);
                // Assigned before CreateBinary so the sub-block serializes against the current
                // master element.
                sdb7002.SubBlock01.MasterElement = sdb7002.MasterElement;
                extParComponents = GeneralFunctions.AddByteArray(new[]
                {
                    extParComponents,
                    sdb7002.SubBlock01.CreateBinary()
                });

                sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort) extParComponents.Length;
                sdb.ParameterBlock.ParameterStream = extParComponents;
                binaryStream = GeneralFunctions.AddByteArray(new[]
                {
                    binaryStream,
                    extParComponents
                });

                // Offsets 34–35 receive the parameter-section length as Byte1 then Byte0 of the
                // helper, so the base stream must be at least 36 bytes long.
                ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
                binaryStream[34] = ByteHelper.Instance.Byte1;
                binaryStream[35] = ByteHelper.Instance.Byte0;
            }

            // Written for every block, including ones that are not type 7002. The value was reset
            // to zero at the start of this method.
            ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;
            binaryStream[30] = ByteHelper.Instance.Byte1;
            binaryStream[31] = ByteHelper.Instance.Byte0;

            sdb.TrailBlock.WithStep7String = false;
            ((S7Configuration.SystemDataBlocks.VPSDBTrailBlock) sdb.TrailBlock).TrailType = S7Configuration.SystemDataBlocks.VPSDBTrailBlock.VPTrailTypes.None;

            binaryStream = GeneralFunctions.AddByteArray(new[]
            {
                binaryStream,
                sdb.TrailBlock.CreateBinaryStream()
            });

            // Patched after the trail is appended, so the four bytes at offsets 8–11 hold the full
            // stream length, written Byte3 first.
            ByteHelper.Instance.Integer0 = binaryStream.Length;
            binaryStream[8] = ByteHelper.Instance.Byte3;
            binaryStream[9] = ByteHelper.Instance.Byte2;
            binaryStream[10] = ByteHelper.Instance.Byte1;
            binaryStream[11] = ByteHelper.Instance.Byte0;
            sdb.Header.ByteLenght = binaryStream.Length;
            sdb.Stream = binaryStream;
            return binaryStream;
        }

        /// <summary>
        /// When SdbSlaves is null, the count and identifiers keep their previous values. Otherwise
        /// slaves with node IDs 3, 5 and 9, for example, give CountOfSlaves 3 and SlaveIdentifiers
        /// [3, 5, 9], in enumeration order.
        /// </summary>
        private void CreateGeneralInfos(VPS7SystemDataBlock7002 sdb7002)
        {
            if (sdb7002.SdbSlaves == null)
            {
                return;
            }

            // The sequence is walked twice, once to count and once to copy, so it must yield the
            // same items both times. The ushort cast keeps only the low 16 bits of the count.
            sdb7002.CountOfSlaves = (ushort) sdb7002.SdbSlaves.Count();
            sdb7002.SlaveIdentifiers = new int[sdb7002.CountOfSlaves];
            var p = 0;
            foreach (var slve in sdb7002.SdbSlaves)
            {
                sdb7002.SlaveIdentifiers[p] = slve.NodeId;
                p++;
            }
        }
    }
}
