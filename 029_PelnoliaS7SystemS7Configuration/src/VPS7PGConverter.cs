/*
 * Converts system data blocks between their own stream layout and a PG layout. ConvertToPGFormat
 * writes a header built from the block's header objects and timestamps, then the trail, parameter
 * data and component data. ConvertToSdbFormat reads that layout back, moves the 36-byte trail to
 * the end behind a rebuilt 36-byte header, and passes the result to VPS7SystemDataBlockFactory.
 * The two methods share the order of trail before parameters, so they must change together.
 */
using System;
using System.Linq;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration
{
    public static class VPS7PGConverter
    {
        public static byte[] ConvertToPGFormat(IVPS7SystemDataBlock sdb)
        {
            var binary = new VPBinary();
            // Any other implementation of IVPS7SystemDataBlock gets no bytes appended.
            var systemBlock = sdb as VPS7SystemDataBlock;
            if (systemBlock != null)
            {
                binary.AppendTwoBytesRev(systemBlock.Header.GeneratorType);
                binary.AppendTwoBytesRev((ushort) systemBlock.Header.BlockType);
                binary.AppendTwoBytesRev(systemBlock.Header.BlockNumber);
                binary.AppendByte(systemBlock.Header.IsUnlinked);
                binary.AppendByte(systemBlock.Header.CodeVersion);
                binary.AppendFourBytesRev(sdb.Stream.Length + 6);
                binary.AppendTwoBytesRev(systemBlock.SystemBlockHeader.ByteLenghtParameterData);
                binary.AppendZeroBytes(6);
                binary.AppendTwoBytesRev(systemBlock.SystemBlockHeader.ByteLenghtComponentsData);
                binary.AppendZeroBytes(4);
                // Must run before the two timestamp streams are read from sdb.PgFormat.
                VPSdbPgFormat.CreateTimeStamps(sdb);
                binary.AppendBytes(sdb.PgFormat.TimeStamp01Stream);
                binary.AppendBytes(sdb.PgFormat.TimeStamp02Stream);
                binary.AppendZeroBytes(3);
                binary.AppendByte(0x80);
                binary.AppendBytes(systemBlock.TrailBlock.TrailStream);
                binary.AppendBytes(systemBlock.ParameterBlock.ParameterStream);
                binary.AppendBytes(systemBlock.ComponentBlock.ComponentInfoStream);
            }
            return (binary.Bytes);
        }

        public static IVPS7SystemDataBlock ConvertToSdbFormat(byte[] pgStream)
        {
            // A null stream or one shorter than 42 bytes yields null, because the fixed header
            // spans offsets 0 to 41.
            if (pgStream != null && pgStream.Length >= 42)
            {
                int i = 0;
                // Header fields are read low byte first: block type at 2, block number at 4,
                // IsUnlinked at 6, CodeVersion at 7, parameter length at 12 and component length
                // at 20; only the low byte of the generator type is taken.
                var generatorType = pgStream[i];
                i += 2;
                var blockType = pgStream[(i + 1)] << 8 | pgStream[i];
                i += 2;
                var blockNumber = (ushort) (pgStream[(i + 1)] << 8 | pgStream[i]);
                i += 2;
                var isUnlinked = pgStream[i++];
                var codeVersion = pgStream[i++];
                var blockLength = pgStream[i + 3] << 24 | pgStream[i + 2] << 16 | pgStream[i + 1] << 8 | pgStream[i];
                i += 4;
                var parameterDataLength = pgStream[i + 1] << 8 | pgStream[i];
                i += 2 + 6;
                var componentDataLength = pgStream[i + 1] << 8 | pgStream[i];
                i += 2 + 4;
                var timeStamp01 = new byte[6];
                Array.Copy(pgStream, i, timeStamp01, 0, 6);
                i += 6;
                var timeStamp02 = new byte[6];
                Array.Copy(pgStream, i, timeStamp02, 0, 6);
                i += 6 + 3;
                var tmp = pgStream[i++];
                // The stream needs 36 trail bytes plus both data sections after the header. For
                // example, a parameter length of 10 and a component length of 20 need at least 42
                // + 36 + 30 = 108 bytes.
                if (i + 36 + parameterDataLength + componentDataLength > pgStream.Length)
                    return null;
                // The result holds 36 header bytes, the parameters, the components, then the 36
                // trail bytes. With the numbers above that is 102 bytes: parameters at 36,
                // components at 46 and the trail at 66.
                var sdbStream = new byte[36 + parameterDataLength + componentDataLength + 36];
                var pos = 36;
                // read traildata first
                Array.Copy(pgStream, i, sdbStream, pos + parameterDataLength + componentDataLength, 36);
                i += 36;
                Array.Copy(pgStream, i, sdbStream, pos, parameterDataLength);
                i += parameterDataLength;
                pos += parameterDataLength;
                Array.Copy(pgStream, i, sdbStream, pos, componentDataLength);

                // The block type keeps only its low byte.
                var sdbHeader = new VPS7SystemBlockHeader
                {
                    IsUnlinked = isUnlinked,
                    CodeVersion = codeVersion,
                    GeneratorType = generatorType,
                    BlockType = (Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes) ((byte) blockType),
                    BlockNumber = blockNumber,
                    ByteLenghtParameterData = (ushort) parameterDataLength,
                    ByteLenghtComponentsData = (ushort) componentDataLength
                };
                var buffer = sdbHeader.CreateBinaryStream();
                // required to transform to sdb format from pg format
                var ind = 30;
                Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.Integer0 = componentDataLength;
                buffer[ind] = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.Byte1;
                buffer[++ind] = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.Byte0;
                ind += 2;
                Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.Integer0 = parameterDataLength;
                buffer[++ind] = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.Byte1;
                buffer[++ind] = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.Byte0;
                Array.Copy(buffer, sdbStream, buffer.Length);
                // The as-cast returns null if the factory hands back an S7Block that is not a
                // VPS7SystemDataBlock, and also when the factory itself returns null for a non-SDB
                // header.
                return VPS7SystemDataBlockFactory.CreateBlock(sdbStream) as VPS7SystemDataBlock;
            }
            return null;
        }
    }
}
