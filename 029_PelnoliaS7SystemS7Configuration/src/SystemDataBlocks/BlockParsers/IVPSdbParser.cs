/*
 * Parses system data blocks: it tests a block, creates an instance from a default block, and fills
 * a block from bytes.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers
{
    public interface IVPSdbParser
    {
        bool CanParse(IVPS7SystemDataBlock sdb);
        IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb);
        bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb);
    }
}
