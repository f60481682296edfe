using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
    /// <summary>
    /// Info block of the 7003 block: block id 1, block length, fragment number and count,
    /// unpacked ENI length, offset of the packed data, packer version and type (four bytes each),
    /// then the packer options: their length, algorithm, checksum, integer suffix and dictionary
    /// size in KiB. The packer is xz with LZMA2 and a 64 KiB dictionary (see VPXzConnectorExe).
    /// </summary>
    internal class VPS7Sdb7003SubBlock01 : VPS7SystemDataSubBlock
    {
        private const int InfoLength = 34;
        private const int PackerVersion = 0x050200;
        private const int PackerTypeXz = 1;
        private const ushort AlgorithmLzma2 = 2;
        private const ushort DictionarySizeKiB = 64;

        public ushort FragmentNumber { get; set; } = 1;

        public ushort CountOfFragments { get; set; } = 1;

        public int UncompressedEniDataLength { get; set; }

        public override byte[] CreateBinary()
        {
            Binary = new VPBinary();
            Binary.AppendTwoBytes(1);
            Binary.AppendTwoBytes(InfoLength);
            Binary.AppendTwoBytes(FragmentNumber);
            Binary.AppendTwoBytes(CountOfFragments);
            Binary.AppendFourBytes(UncompressedEniDataLength);
            // The packed data follows the extension header, this block and the id, length and
            // data length of the ENI block.
            Binary.AppendFourBytes(VPS7SdbEthercatExtensionHeader.EthercatHeaderLength + InfoLength + 6);
            Binary.AppendFourBytes(PackerVersion);
            Binary.AppendFourBytes(PackerTypeXz);
            Binary.AppendTwoBytes(10);
            Binary.AppendTwoBytes(AlgorithmLzma2);
            Binary.AppendTwoBytes(0);
            Binary.AppendTwoBytes(0);
            Binary.AppendTwoBytes(DictionarySizeKiB);
            return Binary.Bytes;
        }
    }
}
