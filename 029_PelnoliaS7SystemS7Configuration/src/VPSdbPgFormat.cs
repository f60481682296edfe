using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration
{
    /// <summary>
    /// The form in which a system data block is written into the host's project: the stream that
    /// VPS7PGConverter builds, the producer and the two time stamps of the block header (code and
    /// header time), as text and as six bytes each (time of day, then date, high byte first).
    /// </summary>
    public class VPSdbPgFormat : IVPSdbPgFormat
    {
        public IVPS7SystemDataBlock OwnerSdb { get; set; }

        public byte[] PgStream { get; set; }

        /// <summary>
        /// The PRODUCER entry under which the host's block list keeps the blocks this program writes.
        /// </summary>
        public const string DefaultProducer = "Pelnolia";

        public string Producer { get; set; } = DefaultProducer;

        public string TimeStamp01 { get; set; }

        public string TimeStamp02 { get; set; }

        public byte[] TimeStamp01Stream { get; set; }

        public byte[] TimeStamp02Stream { get; set; }

        /// <summary>
        /// Builds the block first when it has no binary form yet.
        /// </summary>
        public byte[] CreateStream()
        {
            if (OwnerSdb == null)
            {
                return null;
            }
            if (OwnerSdb.Stream == null)
            {
                OwnerSdb.Save();
            }
            PgStream = VPS7PGConverter.ConvertToPGFormat(OwnerSdb);
            return PgStream;
        }

        /// <summary>
        /// Takes the time stamps of the block header into the PG format of the block.
        /// </summary>
        public static void CreateTimeStamps(IVPS7SystemDataBlock sdb)
        {
            var header = sdb.SystemBlockHeader;
            var format = sdb.PgFormat ?? (sdb.PgFormat = new VPSdbPgFormat { OwnerSdb = sdb });
            format.TimeStamp01 = header.CodeTimeStamp.ToExtendedString();
            format.TimeStamp01Stream = ToStream(header.CodeTimeStamp);
            format.TimeStamp02 = header.HeaderTimeStamp.ToExtendedString();
            format.TimeStamp02Stream = ToStream(header.HeaderTimeStamp);
        }

        private static byte[] ToStream(S7TimeStamp timeStamp)
        {
            var binary = new VPBinary();
            binary.AppendFourBytes(timeStamp.TimeOfDay);
            binary.AppendTwoBytes(timeStamp.Date);
            return binary.Bytes;
        }
    }
}
