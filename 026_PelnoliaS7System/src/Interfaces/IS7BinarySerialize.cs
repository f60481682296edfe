/*
 * Byte-array stream operations: create, plus extract and load, which each return a bool.
 */
namespace Pelnolia.S7System.Interfaces
{
    public interface IS7BinarySerialize
    {
        byte[] CreateBinaryStream();
        bool ExtractBinaryStream(byte[] stream);
        bool LoadBinaryStream(byte[] stream);
    }
}
