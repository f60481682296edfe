/*
 * Serializes a type-7003 system data block whose parameter section carries the EtherCAT ENI
 * configuration. The first sub-block is given the uncompressed ENI file length and the second the
 * compressed ENI bytes, both taken from the master element's EtherCAT configuration. They follow
 * the extension header in a fixed order. The trail block is then appended, and the parameter and
 * total lengths are patched into fixed offsets of the stream, which is also stored on the block.
 */
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using S7Configuration = Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators
{
    internal class VPCreatorSdb7003 : IVPSdbCreator
    {
        public static VPCreatorSdb7003 Instance = new VPCreatorSdb7003();

        public bool CanCreate(int typeIdentifier)
        {
            if (typeIdentifier == VPS7SystemDataBlock7003.Sdb7003TypeIdentifier)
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

            var sdb7003 = sdb as VPS7SystemDataBlock7003;
            if (sdb7003 != null)
            {
                var extParComponents = sdb7003.ExtensionHeader.CreateBinary(null);
                // Both values must be set before the CreateBinary calls below. Sub-block 01 gets
                // the length of the uncompressed file, not the length of the compressed data
                // passed to sub-block 02.
                sdb7003.SubBlock01.UncompressedEniDataLength = sdb7003.MasterElement.EthercatConfiguration.ActualEniFile.Length;
                sdb7003.SubBlock02.EniData = sdb7003.MasterElement.EthercatConfiguration.ActualEniFileCompressed;
                extParComponents = GeneralFunctions.AddByteArray(new[]
                {
                    extParComponents,
                    sdb7003.SubBlock01.CreateBinary()
                });

                // Sub-block 02 is appended after sub-block 01, and swapping the two calls changes
                // the layout of the parameter section.
                extParComponents = GeneralFunctions.AddByteArray(new[]
                {
                    extParComponents,
                    sdb7003.SubBlock02.CreateBinary()
                });

                // A parameter section longer than 65535 bytes is not represented correctly,
                // because the cast keeps only the low 16 bits of the length.
                sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort) extParComponents.Length;
                sdb.ParameterBlock.ParameterStream = extParComponents;
                binaryStream = GeneralFunctions.AddByteArray(new[]
                {
                    binaryStream,
                    extParComponents
                });

                // Byte1 then Byte0 of the helper go to offsets 34–35. The helper is set and read
                // back at once, so these statements must stay together.
                ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
                binaryStream[34] = ByteHelper.Instance.Byte1;
                binaryStream[35] = ByteHelper.Instance.Byte0;
            }

            // The components length was reset to zero at the start and is written here as Byte1
            // then Byte0 at offsets 30–31.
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

            // The total length is read after the trail has been appended, so it covers header,
            // parameters and trail.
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
