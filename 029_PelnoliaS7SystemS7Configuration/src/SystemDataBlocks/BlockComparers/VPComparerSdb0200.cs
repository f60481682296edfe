/*
 * Compares two system data blocks of this kind using only the shared base comparison, with no
 * block-specific checks added.
 */
using Pelnolia.S7System.S7Configuration.Implementations;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb0200
    {
        internal static bool Compare(VPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            return VPBaseComparerSdb.Compare(sourceBlock, compareBlock);
        }
    }
}
