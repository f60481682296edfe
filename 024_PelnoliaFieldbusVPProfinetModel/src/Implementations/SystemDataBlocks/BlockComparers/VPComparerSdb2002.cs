using System.Linq;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockComparers
{
    /// <summary>
    /// Compares two SDB 2002; when they differ, each block of differing bytes is named in the
    /// compare messages.
    /// </summary>
    public class VPComparerSdb2002 : IVPSdbComparer
    {
        public static VPComparerSdb2002 Instance = new VPComparerSdb2002();

        public bool CanCreate(int typeIdentifier)
        {
            return typeIdentifier == 2002;
        }

        public bool Compare(IVPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            // The block-by-block pass below only adds messages and never changes this result.
            var result = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);
            if (!result && sourceBlock is VPS7SystemDataBlock2002 source && compareBlock is VPS7SystemDataBlock2002 target &&
                source.AllBlocks != null && target.AllBlocks != null)
            {
                // Only blocks of the source are walked, so a block that exists only in the target
                // is not reported.
                foreach (var block in source.AllBlocks)
                {
                    var other = target.AllBlocks.FirstOrDefault(b => b.BlockId == block.BlockId);
                    // A block is reported when the target lacks its id or when CompareByteArrays
                    // gives -1. Id 0xA1 is written as "Block 0x00A1" into the source's compare
                    // messages.
                    if (other == null || GeneralFunctions.CompareByteArrays(block.Bytes, other.Bytes) == -1)
                        sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Block 0x{0:X4}", block.BlockId).AppendLine();
                }
            }
            return result;
        }
    }
}
