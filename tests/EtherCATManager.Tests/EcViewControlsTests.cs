namespace EtherCATManager.Tests
{
    using EcViewControls;

    using Xunit;

    public class EcViewControlsTests
    {
        [Fact]
        public void ByteArrayText_RoundTripsAsSpacedHexPairs()
        {
            // Each byte is two upper-case hex digits, bytes separated by single spaces.
            string text = EcTypeEditorHelper.ConvertByteArrayToString(new byte[] { 0x0A, 0xFF });

            Assert.Equal("0A FF", text);
            Assert.Equal(new byte[] { 0x0A, 0xFF }, EcTypeEditorHelper.ConvertStringToByteArray(text));
            // Empty text yields an empty array, not null.
            Assert.Empty(EcTypeEditorHelper.ConvertStringToByteArray(""));
        }

        [Fact]
        public void ByteArrayText_RejectsTokensThatAreNoSingleByte()
        {
            Assert.Null(EcTypeEditorHelper.ConvertStringToByteArray("0A XY"));
            // Three hex digits exceed one byte, so the whole text is rejected with null.
            Assert.Null(EcTypeEditorHelper.ConvertStringToByteArray("1FF"));
            Assert.Null(EcTypeEditorHelper.ConvertStringToByteArray("FFFFFFFF"));
        }

        [Fact]
        public void ByteArrayEqual_CountsTwoNullsAsEqualAndOneNullAsDifferent()
        {
            Assert.True(EcTypeEditorHelper.ByteArrayEqual(null, null));
            // A null array and an empty array are different.
            Assert.False(EcTypeEditorHelper.ByteArrayEqual(null, new byte[0]));
            Assert.True(EcTypeEditorHelper.ByteArrayEqual(new byte[] { 1, 2 }, new byte[] { 1, 2 }));
        }

        [Fact]
        public void GetValue_ParsesNumericKindsIntoTheirTypes_AndAFailedParseIntoIntZero()
        {
            Assert.Equal(12UL, new EcTypeEditorItemValue("ulong", "12").GetValue());
            Assert.Equal(-3L, new EcTypeEditorItemValue("long", "-3").GetValue());
            Assert.Equal(2d, new EcTypeEditorItemValue("double", "2").GetValue());
            // "-1" does not parse as ulong, and the result is an int 0, not 0UL.
            Assert.Equal(0, new EcTypeEditorItemValue("ulong", "-1").GetValue());
        }

        [Fact]
        public void GetValue_MapsBoolToListIndex_AndEnumValueToIndexOrRawText()
        {
            Assert.Equal(0, new EcTypeEditorItemValue("bool", "True").GetValue());
            // Bool maps to a list index with True at 0; any other text, such as "yes" below, also
            // gives 1.
            Assert.Equal(1, new EcTypeEditorItemValue("bool", "False").GetValue());
            Assert.Equal(1, new EcTypeEditorItemValue("bool", "yes").GetValue());
            Assert.Equal(2, new EcTypeEditorItemValue("enumvalue", "2").GetValue());
            // Enum text that is not a number comes back as the raw string.
            Assert.Equal("Off", new EcTypeEditorItemValue("enumvalue", "Off").GetValue());
        }
    }
}
