/*
 * Compares with an S7Block and exposes SdbCompareInformation for the comparison.
 */
using Pelnolia.S7System.S7Block;

namespace Pelnolia.S7System.Interfaces
{
    public interface IS7BinaryComparer
    {
        VPSdbCompareInformation SdbCompareInformation { get; }

        bool Compare(S7Block.S7Block block);
    }
}
