/*
 * Serializes a type-7000 system data block into its final byte stream. The shared base creator
 * writes the common part first. The extension header and the first sub-block, which is given the
 * block's master element, are appended as the parameter section, and the trail block follows.
 * Length fields inside the stream are patched after each append, and the result is also stored on
 * the block as its stream and header length. A shared Instance is exposed, and CanCreate matches
 * it by type identifier.
 */
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using S7Configuration = Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators
{
    internal class VPCreatorSdb7000 : IVPSdbCreator
    {
        public static VPCreatorSdb7000 Instance = new VPCreatorSdb7000();

        public bool CanCreate(int typeIdentifier)
        {
            if (typeIdentifier == VPS7SystemDataBlock7000.Sdb7000TypeIdentifier)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Later patches write at fixed offsets 8–11, 30–31 and 34–35, so the base stream must be
        /// at least 36 bytes long or the indexing throws.
        /// </summary>
        public byte[] CreateBinaryStream(S7Configuration.IVPS7SystemDataBlock sdb)
        {
            var binaryStream = VPBaseCreatorSdb.CreateBinaryStream(sdb);
            // Both section lengths start at zero. A block that is not a VPS7SystemDataBlock7000
            // gets no parameter section, and offsets 34–35 keep what the base creator wrote.
            sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
            sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;

            var sdb7000 = sdb as VPS7SystemDataBlock7000;
            if (sdb7000 != null)
            {
                var extParComponents = sdb7000.ExtensionHeader.CreateBinary(null);
                // The master element has to be assigned before the sub-block's CreateBinary is
                // called.
                sdb7000.SubBlock01.MasterElement = sdb7000.MasterElement;
                extParComponents = GeneralFunctions.AddByteArray(new[]
                {
                    extParComponents,
                    sdb7000.SubBlock01.CreateBinary()
                });

                // The cast keeps only the low 16 bits: a 70000-byte parameter section would be
                // recorded as 4464.
                sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort) extParComponents.Length;
                sdb.ParameterBlock.ParameterStream = extParComponents;
                binaryStream = GeneralFunctions.AddByteArray(new[]
                {
                    binaryStream,
                    extParComponents
                });

                // Byte1 of the shared helper is written before Byte0. The value is read back right
                // after it is set, so nothing may use the helper in between.
                ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
                binaryStream[34] = ByteHelper.Instance.Byte1;
                binaryStream[35] = ByteHelper.Instance.Byte0;
            }

            ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;
            binaryStream[30] = ByteHelper.Instance.Byte1;
            binaryStream[31] = ByteHelper.Instance.Byte0;

            sdb.TrailBlock.WithStep7String = false;
            sdb.TrailBlock.Version = (int) sdb.Version;
            ((S7Configuration.SystemDataBlocks.VPSDBTrailBlock) sdb.TrailBlock).TrailType = S7Configuration.SystemDataBlocks.VPSDBTrailBlock.VPTrailTypes.None;

            binaryStream = GeneralFunctions.AddByteArray(new[]
            {
                binaryStream,
                sdb.TrailBlock.CreateBinaryStream()
            });

            // The total length is patched last because it must include the trail. For example, a
            // 40-byte base, 20 bytes of parameters and a 10-byte trail give 70 at offsets 8–11,
            // and the same value goes to Header.ByteLenght.
            ByteHelper.Instance.Integer0 = binaryStream.Length;
            binaryStream[8] = ByteHelper.Instance.Byte3;
            binaryStream[9] = ByteHelper.Instance.Byte2;
            binaryStream[10] = ByteHelper.Instance.Byte1;
            binaryStream[11] = ByteHelper.Instance.Byte0;
            sdb.Header.ByteLenght = binaryStream.Length;
            sdb.Stream = binaryStream;

            return binaryStream;
        }
    }
}
