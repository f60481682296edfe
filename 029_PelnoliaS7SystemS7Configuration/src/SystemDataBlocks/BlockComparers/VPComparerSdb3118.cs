/*
 * Refines the base comparison for 3118 blocks. When the base check fails and reports differing
 * parameter data, the flag is cleared if both blocks list the same rack and slot pairs. The order
 * of the pairs does not matter. The returned result is always the base result.
 */
using System;
using System.Linq;
using Pelnolia.S7System.S7Configuration.Implementations;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb3118
    {
        internal static bool Compare(VPS7SystemDataBlock3118 sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            var res = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);

            var comparableBlock = compareBlock as VPS7SystemDataBlock3118;
            if (comparableBlock != null && !res)
            {
                if (sourceBlock.SdbCompareInformation.IsParameterDataDifferent)
                {
                    // Sorting by rack, then slot, removes order effects: source (0,3),(0,2) and
                    // compare (0,2),(0,3) both become (0,2),(0,3), so the flag is cleared.
                    var sourceSdbInfos = sourceBlock.SdbInfos.OrderBy(i => i.Rack).ThenBy(i => i.Slot).Select(i => Tuple.Create(i.Rack, i.Slot)).ToList();
                    var compareSdbInfos = comparableBlock.SdbInfos.OrderBy(i => i.Rack).ThenBy(i => i.Slot).Select(i => Tuple.Create(i.Rack, i.Slot)).ToList();

                    // Tuples compare by value, so only rack and slot count and all other fields
                    // are ignored.
                    sourceBlock.SdbCompareInformation.IsParameterDataDifferent =
                        !sourceSdbInfos.SequenceEqual(compareSdbInfos);
                }
            }

            return res;
        }
    }
}
