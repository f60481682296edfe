/*
 * Serializes a type-7004 system data block whose parameter section holds the I/O image of the
 * EtherCAT master. After the extension header comes a small block with ID 1, then a block with ID
 * 2. The ID-2 block lists the input mapping bytes and then the output mapping bytes, each area
 * preceded by its size and padded with zeros up to the master's maximum input or output address
 * area. The trail block is appended last, and the parameter-section and total lengths are patched
 * into fixed offsets of the stream, which is also stored on the block. Both parameter blocks are
 * built with VPBinary, and each block's length is inserted once its content is complete.
 */
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using S7Configuration = Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators
{
    internal class VPCreatorSdb7004 : IVPSdbCreator
    {
        public static VPCreatorSdb7004 Instance = new VPCreatorSdb7004();

        public bool CanCreate(int typeIdentifier)
        {
            if (typeIdentifier == VPS7SystemDataBlock7004.Sdb7004TypeIdentifier)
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

            var sdb7004 = sdb as VPS7SystemDataBlock7004;
            if (sdb7004 != null)
            {
                var extParComponents = sdb7004.ExtensionHeader.CreateBinary(null);
                // Block 01 must precede block 02, because their order defines the
                // parameter-section layout.
                extParComponents = GeneralFunctions.AddByteArray(new[]
                {
                    extParComponents,
                    CreateParameterDataBlock01(sdb7004)
                });

                extParComponents = GeneralFunctions.AddByteArray(new[]
                {
                    extParComponents,
                    CreateParameterDataBlock02(sdb7004)
                });

                // With large address areas, for example 40000 input plus 40000 output bytes, the
                // section exceeds 65535 bytes and the ushort cast keeps only its low 16 bits.
                sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort) extParComponents.Length;
                sdb.ParameterBlock.ParameterStream = extParComponents;
                binaryStream = GeneralFunctions.AddByteArray(new[]
                {
                    binaryStream,
                    extParComponents
                });

                // Byte1 then Byte0 of the helper go to offsets 34–35. The helper value is set and
                // read back immediately, so the three statements must stay together.
                ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
                binaryStream[34] = ByteHelper.Instance.Byte1;
                binaryStream[35] = ByteHelper.Instance.Byte0;
            }

            // Written even when the block is not a VPS7SystemDataBlock7004. The value here is the
            // zero set at the start of the method.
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

            // Patched last so offsets 8–11 count the trail too. Header.ByteLenght and Stream
            // receive the same final data.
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
        /// Builds a block with ID 1 and no payload: the two-byte ID, a two-byte zero where the
        /// length belongs, then InsertTwoBytes at position 2 with the length at that moment, which
        /// is 4 bytes.
        /// </summary>
        private byte[] CreateParameterDataBlock01(VPS7SystemDataBlock7004 sdb7004)
        {
            var block = new VPBinary();
            block.AppendTwoBytes(1);
            block.AppendTwoBytes(0);
            block.InsertTwoBytes(2, block.Length);

            return block.Bytes;
        }

        /// <summary>
        /// Layout: the two-byte ID 2 and a two-byte length slot, then for inputs and for outputs a
        /// four-byte area size followed by the mapping bytes. For example, an input area of 8 with
        /// 5 mapping entries writes the size 8, the 5 entry values and 3 zero bytes.
        /// </summary>
        private byte[] CreateParameterDataBlock02(VPS7SystemDataBlock7004 sdb7004)
        {
            var block = new VPBinary();

            block.AppendTwoBytes(2);
            block.AppendTwoBytes(0);

            // The size field is written in every case, before either the mapping bytes or the zero
            // fill.
            var len = sdb7004.MasterElement.MaxInputAddressArea;

            block.AppendFourBytes((int)len);
            // Without an input mapping the whole input area is written as zero bytes.
            if (sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.InputMapping == null)
            {
                block.AppendZeroBytes((int)len);
            }
            else
            {
                // Each mapping entry contributes one byte, its Value, in the order in which the
                // mapping enumerates.
                foreach (var inMap in
                    sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.InputMapping)
                {
                    block.AppendByte(inMap.Value);
                }
                // Padding happens only when the mapping is shorter than the area. A mapping longer
                // than the area is written in full, so its data then exceeds the size written
                // above.
                if ((sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.InputMapping.Count <
                     len))
                {
                    block.AppendZeroBytes(
                        (int)(len - sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.InputMapping.Count));
                }
            }
            // The output area follows the input area with the same size-then-bytes pattern.
            len = sdb7004.MasterElement.MaxOutputAddressArea;

            block.AppendFourBytes((int)len);
            // Likewise, without an output mapping the whole output area is written as zero bytes.
            if (sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.OutputMapping == null)
            {
                block.AppendZeroBytes((int)len);
            }
            else
            {
                foreach (var outMap in
                    sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.OutputMapping)
                {
                    block.AppendByte(outMap.Value);
                }
                if ((sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.OutputMapping.Count <
                     len))
                {
                    block.AppendZeroBytes(
                        (int)(len - sdb7004.MasterElement.EthercatConfiguration.AdressManager.IoMapping.OutputMapping.Count));
                }
            }

            // The length is inserted only after both areas are written, so the value is the full
            // block length at that point, including the ID and the length slot.
            block.InsertTwoBytes(2, block.Length);
            return block.Bytes;
        }
    }
}
