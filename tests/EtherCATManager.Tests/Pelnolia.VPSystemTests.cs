namespace EtherCATManager.Tests
{
    using System;

    using Pelnolia.VPSystem.VPFunctions;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.SettingsManagement;

    using Xunit;

    public class PelnoliaVPSystemTests
    {
        [Fact]
        public void Binary_WritesSystemDataBlockValuesBigEndian_AndReadsThemBack()
        {
            var binary = new VPBinary();
            // AppendTwoBytes and AppendFourBytes write high byte first. AppendTwoBytesRev writes
            // low byte first, so 0x1234 becomes 34 12.
            binary.AppendTwoBytes(0x1234);
            binary.AppendFourBytes(0x01020304);
            binary.AppendTwoBytesRev(0x1234);

            Assert.Equal(new byte[] { 0x12, 0x34, 0x01, 0x02, 0x03, 0x04, 0x34, 0x12 }, binary.Bytes);
            Assert.Equal(0x1234, binary.ReadUInt16(0));
            Assert.Equal(0x01020304, binary.ReadInt32(2));

            // Only the low word of the value is written.
            binary.InsertTwoBytes(0, 0x7ABCD);
            Assert.Equal(0xABCD, binary.ReadUInt16(0));
        }

        [Fact]
        public void SetBits_PlacesTheValueAtTheOffset_AndKeepsTheOtherBits()
        {
            // Three bits from offset 4 are set to 5, which gives 0x50. The bits outside that field
            // keep their values from 0x85, so 0x85 | 0x50 = 0xD5.
            Assert.Equal(0xD5, BitHelper.SetBits(0x05, 4, 3, 0x85));
            // Writing 0 clears bits 4 to 6 of 0xF5 and leaves 0x85.
            Assert.Equal(0x85, BitHelper.SetBits(0x00, 4, 3, 0xF5));
        }

        [Fact]
        public void TimeStamps_CountSecondsFrom1984_AndConvertBack()
        {
            var date = new DateTime(1984, 1, 2, 0, 0, 0, DateTimeKind.Utc);

            // One day after 1984-01-01 00:00 UTC is 86400 seconds.
            Assert.Equal(86400u, date.GetUtcTimeStamp());
            // GetLocalTime returns local time, so it is converted back to UTC before the
            // comparison.
            Assert.Equal(date, 86400L.GetLocalTime().ToUniversalTime());
        }

        [Fact]
        public void SettingValue_IsTypedByItsTypeCode_AndStaysTextWhenItDoesNotParse()
        {
            Assert.Equal(true, new VPSetting { Type = TypeCode.Boolean, Value = "true" }.ProvideValue());
            Assert.Equal(1.5, new VPSetting { Type = TypeCode.Double, Value = "1.5" }.ProvideValue());
            // A value that does not parse as its type code comes back as the raw text, with no
            // exception.
            Assert.Equal("abc", new VPSetting { Type = TypeCode.Int32, Value = "abc" }.ProvideValue());
        }
    }
}
