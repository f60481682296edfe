/*
 * Turns a raw system data block whose type identifier is 2003 into a typed VPS7SystemDataBlock2003
 * and fills its sub-blocks. CreateInstance builds the typed block from a default block and, if
 * that block carries a stream, passes it to ExtractBinaryStream. That method runs the shared base
 * parser first and then reads the net info, device info, device config and optional port info
 * blocks one after another from the parameter stream. Each block starts where the previous one
 * ended.
 */
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockParsers
{
    public class VPParserSdb2003 : IVPSdbParser
    {
        #region IVPSdbParser Members
        /// <summary>
        /// Only the type identifier decides; the block number and stream contents are not checked.
        /// </summary>
        public bool CanParse(IVPS7SystemDataBlock sdb)
        {
            if (sdb.TypeIdentifier == 2003)
                return true;
            return false;
        }

        /// <summary>
        /// Returns null for any block that is not type 2003. The new block keeps the default
        /// block's identifier as its block number. With no stream, the block keeps the sub-blocks
        /// from its own constructor.
        /// </summary>
        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (CanParse(defaultSdb))
            {
                var ll_sdb = new VPS7SystemDataBlock2003((ushort)defaultSdb.Identifier);
                if (defaultSdb.Stream != null)
                {
                    ExtractBinaryStream(defaultSdb.Stream, ll_sdb);
                }
                return ll_sdb;
            }
            return null;
        }

        public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
        {
            // Runs first. The sub-block parsing below reads from ParameterBlock.ParameterStream,
            // not from the stream argument.
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);

            // Analyse block content
            var sdb2003 = sdb as VPS7SystemDataBlock2003;
            if (sdb2003 != null)
            {
                // Parsing starts at offset 14 of the parameter stream. Each sub-block returns the
                // position where the next one begins, so the order below must stay as it is.
                var lastpos = 14;

                // NetInfoBlock
                sdb2003.NetInfoBlock = new VPSdb2003NetInfoBlock() { Owner = sdb2003 };
                lastpos = sdb2003.NetInfoBlock.ExtractBinaryStream(sdb2003.ParameterBlock.ParameterStream, lastpos);
                // DeviceInfoBlock
                sdb2003.DeviceInfoBlock = new VPSdb2003DeviceInfoBlock() { Owner = sdb2003 };
                lastpos = sdb2003.DeviceInfoBlock.ExtractBinaryStream(sdb2003.ParameterBlock.ParameterStream, lastpos);

                // DeviceConfigBlock
                sdb2003.DeviceConfigBlock = new VPSdb2003DeviceConfigBlock() { Owner = sdb2003 };
                lastpos = sdb2003.DeviceConfigBlock.ExtractBinaryStream(sdb2003.ParameterBlock.ParameterStream, lastpos);

                // PortInfoBlock
                if (lastpos < sdb2003.ParameterBlock.ParameterStream.Length)
                {
                    sdb2003.PortInfoBlock = new VPSdb2003PortInfoBlock() { Owner = sdb2003 };
                    lastpos = sdb2003.PortInfoBlock.ExtractBinaryStream(sdb2003.ParameterBlock.ParameterStream, lastpos);
                }
            }

            // Returns true whether or not the target was a VPS7SystemDataBlock2003.
            return true;
        }
        #endregion

        public VPParserSdb2003()
        {
        }

        /// <summary>
        /// One shared parser object; the class keeps no per-call state.
        /// </summary>
        public static VPParserSdb2003 Instance = new VPParserSdb2003();
    }
}
