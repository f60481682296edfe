/*
 * Turns raw block streams into typed block objects and builds default system data blocks by
 * number. CreateBlock reads the header first, returns null for any type other than SDB, and picks
 * a class by block number. Numbers without their own class get a generic block, which is replaced
 * by a parser from VPParserFactory when one exists.
 */
using System;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Configuration
{
    public static class VPS7SystemDataBlockFactory
    {
        public static S7Block.S7Block CreateBlock(byte[] stream)
        {
            var tmpHeader = new S7BlockHeader(stream);
            var blockType = tmpHeader.BlockType;
            if (blockType == EVPBlockTypes.SDB)
            {
                switch (tmpHeader.BlockNumber)
                {
                    case 0: return new VPS7SystemDataBlock0000(11, tmpHeader.BlockNumber, stream);
                    case 1: return new VPS7SystemDataBlock0001(11, tmpHeader.BlockNumber, stream);
                    case 3: return new VPS7SystemDataBlock0003(11, tmpHeader.BlockNumber, stream);
                    case 4: return new VPS7SystemDataBlock0004(11, tmpHeader.BlockNumber, stream);
                    case 7: return new VPS7SystemDataBlock0007(11, tmpHeader.BlockNumber, stream);
                    case 100:
                    case 101:
                    case 102:
                    case 103: return new VPS7SystemDataBlock010X(11, tmpHeader.BlockNumber, stream);
                    case 150: return new VPS7SystemDataBlock0150(11, tmpHeader.BlockNumber, stream);
                    default:
                        var generic = new VPS7SystemDataBlock(11, tmpHeader.BlockNumber, stream);
                        var parser = VPParserFactory.CreateSdbInstance(generic);
                        // The parser is returned through an as-cast, so a parser that is not an
                        // S7Block comes back as null rather than as the generic block.
                        if (parser != null)
                            return parser as S7Block.S7Block;
                        else
                            return generic;

                }
            }
            else
                return (null);
        }

        /// <summary>
        /// Only 0, 7 and 100 to 103 have their own default classes. Any other identifier gives a
        /// generic block with that number and 0 for the other two base arguments.
        /// </summary>
        public static IVPS7SystemDataBlock CreateSystemDataBlockDefault(int identifier)
        {
            switch (identifier)
            {
                case 0: return new VPS7SystemDataBlock0000();
                case 100:
                case 101:
                case 102:
                case 103: return new VPS7SystemDataBlock010X((ushort) identifier);
                case 7: return new VPS7SystemDataBlock0007();
                default: return new VPS7SystemDataBlock(11, (UInt16) identifier, 0, 0);
            }
        }
    }
}
