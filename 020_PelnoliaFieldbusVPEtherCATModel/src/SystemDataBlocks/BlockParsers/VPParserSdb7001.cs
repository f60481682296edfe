using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7001 block back into a <see cref="VPS7SystemDataBlock7001"/>: header, parameter data,
    /// component data and trail, as VPInformationSdb7001 shows them.
    /// </summary>
    internal class VPParserSdb7001 : IVPSdbParser
    {
        public static VPParserSdb7001 Instance = new VPParserSdb7001();

        public bool CanParse(IVPS7SystemDataBlock sdb)
        {
            return sdb.TypeIdentifier == 7001;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (!CanParse(defaultSdb))
            {
                return null;
            }

            var sdb = new VPS7SystemDataBlock7001();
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
