/*
 * Turns a raw system data block whose type identifier is 2004 into a typed VPS7SystemDataBlock2004
 * and parses its parameter stream into a list of sub-blocks. It reads three fixed blocks in
 * sequence into the instances the target block already holds. Any bytes left after them are read
 * as generic blocks until the stream ends or a block consumes nothing. AllBlocks receives every
 * parsed block in stream order.
 */
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockParsers
{
    public class VPParserSdb2004 : IVPSdbParser
    {
        #region IVPSdbParser Members
        public bool CanParse(IVPS7SystemDataBlock sdb)
        {
            // Only the type identifier decides; the block number and stream contents are not
            // checked.
            if (sdb.TypeIdentifier == 2004)
                return true;
            return false;
        }

        /// <summary>
        /// Returns null for any block that is not type 2004. The new block keeps the default
        /// block's identifier as its block number.
        /// </summary>
        public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
        {
            if (CanParse(defaultSdb))
            {
                var ll_sdb = new VPS7SystemDataBlock2004((ushort)defaultSdb.Identifier);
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
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
            var sdb2004 = sdb as VPS7SystemDataBlock2004;
            if (sdb2004 != null)
            {
                // Parsing starts at offset 14. Each block returns the position where the next one
                // begins.
                var binary = sdb2004.ParameterBlock.ParameterStream;

                var lastpos = 14;
                // Rebuilt on every call, so parsing the same block twice does not duplicate
                // entries.
                sdb2004.AllBlocks = new List<VPSdb2004BaseBlock>();

                    // NetInfoBlock
                lastpos = sdb2004.NetInfoBlock.ExtractBinaryStream(binary, lastpos);
                    sdb2004.AllBlocks.Add(sdb2004.NetInfoBlock);
                    // ControllerInfoBlock
                lastpos = sdb2004.ControllerInfoBlock.ExtractBinaryStream(binary, lastpos);
                    sdb2004.AllBlocks.Add(sdb2004.ControllerInfoBlock);
                    // UnknownBlock01
                lastpos = sdb2004.UnknownBlock01.ExtractBinaryStream(binary, lastpos);
                    sdb2004.AllBlocks.Add(sdb2004.UnknownBlock01);

                if (lastpos < binary.Length)
                {
                    while (lastpos < binary.Length)
                    {
                    // A remaining block of unknown kind is stored as a plain base block.
                    var vpSdb2004DefaultBlock = new VPSdb2004BaseBlock();

                    var newpos = vpSdb2004DefaultBlock.ExtractBinaryStream(binary, lastpos);

                    // Added before the progress check, so a block that consumed nothing still
                    // appears once in AllBlocks.
                    sdb2004.AllBlocks.Add(vpSdb2004DefaultBlock);

                    // If a block returns its own start position, jumping past the end stops the
                    // loop. Without this, the loop would never advance. Example: a stream of
                    // length 40 stalled at 30 sets lastpos to 41 and exits.
                    if(newpos == lastpos)
                        {
                            lastpos = binary.Length + 0x01;
                        }
                        else
                        {
                            lastpos = newpos;
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        public VPParserSdb2004()
        {
        }

        public static VPParserSdb2004 Instance = new VPParserSdb2004();
    }
}
