using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7004 block back into a <see cref="VPS7SystemDataBlock7004"/>: header, parameter data,
    /// component data and trail, as VPInformationSdb7004 shows them.
    /// </summary>
    internal class VPParserSdb7004 : IVPSdbParser
    {
        public static VPParserSdb7004 Instance = new VPParserSdb7004();

        public bool CanParse(IVPS7SystemDataBlock sdb)
        {
            return sdb.TypeIdentifier == 7004;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (!CanParse(defaultSdb))
            {
                return null;
            }

            var sdb = new VPS7SystemDataBlock7004();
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
