/*
 * PG format record of a system data block: back-reference to its block, raw stream, producer, two
 * timestamps as text and bytes, and stream creation.
 */
namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPSdbPgFormat
    {
        IVPS7SystemDataBlock OwnerSdb { get; set; }
        byte[] PgStream { get; set; }
        string Producer { get; set; }
        string TimeStamp01 { get; set; }
        string TimeStamp02 { get; set; }
        byte[] TimeStamp01Stream { get; set; }
        byte[] TimeStamp02Stream { get; set; }

        byte[] CreateStream();
    }
}
