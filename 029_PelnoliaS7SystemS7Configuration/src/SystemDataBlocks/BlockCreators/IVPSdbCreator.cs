/*
 * Builds a system data block's bytes for type identifiers accepted by CanCreate.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators
{
    public interface IVPSdbCreator
    {
        bool CanCreate(int typeIdentifier);

        byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb);
    }
}
