using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads an EtherCAT 700x block back into a new TSdb: header, parameter data, component data
    /// and trail, as the matching VPInformationSdb700x shows them.
    /// </summary>
    internal abstract class VPParserSdb70xx<TSdb> : IVPSdbParser where TSdb : VPS7SystemDataBlock, new()
    {
        private readonly int _typeIdentifier;

        protected VPParserSdb70xx(int typeIdentifier)
        {
            _typeIdentifier = typeIdentifier;
        }

        public bool CanParse(IVPS7SystemDataBlock sdb)
        {
            return sdb.TypeIdentifier == _typeIdentifier;
        }

        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            // A block of another type identifier yields null rather than an exception.
            if (!CanParse(defaultSdb))
            {
                return null;
            }

            var sdb = new TSdb();
            // Only the low 16 bits of the identifier survive the cast.
            sdb.Header.BlockNumber = (ushort)defaultSdb.Identifier;
            // Without a stream the new block keeps the defaults of TSdb. It is returned even when
            // extraction reports false.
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
