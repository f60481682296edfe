
/*
 * Type 1 blocks use only the generic base comparison, with no type-specific checks.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb0001
    {
        internal static bool Compare(VPS7SystemDataBlock0001 sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            return VPBaseComparerSdb.Compare(sourceBlock, compareBlock);
        }
    }
}
