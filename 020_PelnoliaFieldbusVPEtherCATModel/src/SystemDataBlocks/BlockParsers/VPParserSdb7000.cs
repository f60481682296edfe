using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7000 block back into a <see cref="VPS7SystemDataBlock7000"/>: header, parameter data,
    /// component data and trail, as VPInformationSdb7000 shows them.
    /// </summary>
    internal class VPParserSdb7000 : IVPSdbParser
    {
        public static VPParserSdb7000 Instance = new VPParserSdb7000();

        public bool CanParse(IVPS7SystemDataBlock sdb)
        {
            return sdb.TypeIdentifier == 7000;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (!CanParse(defaultSdb))
            {
                return null;
            }

            var sdb = new VPS7SystemDataBlock7000();
            sdb.Header.BlockNumber = (ushort)defaultSdb.Identifier;
            if (defaultSdb.Stream != null)
            {
                ExtractBinaryStream(defaultSdb.Stream, sdb);
            }
            return sdb;
        }

        public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
        {
            return VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
        }
    }
}
