using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Xunit;

namespace EtherCATManager.Tests
{
    // The block classes derive from a WPF item class and cannot load under Mono; these tests cover
    // the header, the extension header and the PG reader's refusals, on which the blocks rest.
    public class PelnoliaS7SystemS7ConfigurationTests
    {
        [Fact]
        public void SystemBlockHeaderReadsTheSectionLengthsOfBothLayouts()
        {
            // Block layout (0x7070): component, reserved and parameter length from offset 30, high byte first.
            var stream = new byte[40];
            new VPS7SystemBlockHeader { BlockType = EVPBlockTypes.SDB, BlockNumber = 1005 }.CreateBinaryStream().CopyTo(stream, 0);
            stream[31] = 4; stream[33] = 2; stream[34] = 1; stream[35] = 2;
            var header = new VPS7SystemBlockHeader(stream);
            Assert.Equal(1005, header.BlockNumber);
            Assert.Equal(EVPBlockTypes.SDB, header.BlockType);
            Assert.Equal(4, header.ByteLenghtComponentsData);
            Assert.Equal(2, header.ByteLenghtReserved);
            Assert.Equal(0x0102, header.ByteLenghtParameterData);

            // Station layout (0x0700): parameter length at 12 and component length at 20, low byte first.
            var station = new byte[42];
            station[0] = 0x07; station[2] = 0x0B; station[4] = 0xE8; station[5] = 0x03;
            station[12] = 0x10; station[13] = 0x01; station[20] = 0x08;
            header = new VPS7SystemBlockHeader(station);
            Assert.Equal(1000, header.BlockNumber);
            Assert.Equal(0x0110, header.ByteLenghtParameterData);
            Assert.Equal(8, header.ByteLenghtComponentsData);
            Assert.Equal(0, header.ByteLenghtReserved);
        }

        [Fact]
        public void ExtensionHeaderGivesTheBlockTypeBackAndIsOnlyFoundWhereItStands()
        {
            var written = new VPS7SdbExtensionComponentHeader { CpTypeIdentifier = 0x1234, RackNumberCp = 0, SlotNumberCp = 4, SdbRawTypeIdentifier = 0x0C1C, SdbTypeIdentifier = 3100 };
            var data = new byte[24];
            written.CreateBinary(null).CopyTo(data, 2);

            var read = new VPS7SdbExtensionComponentHeader();
            var offset = 0;
            Assert.False(read.ExtractBinaryStream(data, ref offset));
            Assert.False(read.IsValid);
            offset = 2;
            Assert.True(read.ExtractBinaryStream(data, ref offset));
            Assert.Equal(22, offset);
            Assert.Equal(3100, read.SdbTypeIdentifier);
            Assert.Equal(0x0C1C, read.SdbRawTypeIdentifier);
            Assert.Equal(0x1234, read.CpTypeIdentifier);
            Assert.Equal(4, read.SlotNumberCp);
            offset = 5;
            Assert.False(read.ExtractBinaryStream(data, ref offset));
        }

        [Fact]
        public void PgStreamsWithoutAWholeSystemDataBlockAreRefused()
        {
            // PG layout: 42 header bytes, 36 trail bytes, parameter and component data.
            var pg = new byte[42 + 36 + 4];
            pg[2] = 0x0B; pg[4] = 0xE9; pg[5] = 0x03; pg[12] = 4; pg[41] = 0x80;

            Assert.Null(VPS7PGConverter.ConvertToSdbFormat(null));
            Assert.Null(VPS7PGConverter.ConvertToSdbFormat(new byte[41]));
            pg[20] = 1; // one component byte more than the stream holds
            Assert.Null(VPS7PGConverter.ConvertToSdbFormat(pg));
            pg[20] = 0;
            pg[2] = 0x08; // an OB, not a system data block
            Assert.Null(VPS7PGConverter.ConvertToSdbFormat(pg));
        }
    }
}
