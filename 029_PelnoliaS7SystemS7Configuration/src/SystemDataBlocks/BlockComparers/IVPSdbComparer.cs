/*
 * Compares two system data blocks, for type identifiers accepted by CanCreate.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    public interface IVPSdbComparer
    {
        bool CanCreate(int typeIdentifier);

        bool Compare(IVPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock compareBlock);
    }
}
