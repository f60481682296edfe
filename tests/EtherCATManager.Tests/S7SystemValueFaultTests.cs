/*
 * Tests for S7 values: how they are written to bytes, read back from the controller and from text,
 * and shown in decimal, hex and S7 notation. The display format is taken from the S7Variable that
 * each value wraps.
 */
namespace EtherCATManager.Tests
{
    using System;

    using Pelnolia.S7System.Enumeration;
    using Pelnolia.S7System.S7Datatype.Base;
    using Pelnolia.S7System.S7Value;
    using Pelnolia.S7System.S7Variable;

    using Xunit;

    /// <summary>
    /// S7 values as the variable and online tables enter, show and read them back.
    /// </summary>
    public class S7SystemValueFaultTests
    {
        /// <summary>
        /// Gives each value a variable that carries only a display format.
        /// </summary>
        static S7Variable Variable(EVPS7VariableValueDisplayFormat format)
        {
            return new S7Variable { DisplayFormat = format };
        }

        [Fact]
        public void CharIsWrittenAsOneByte_AndTimeOfDayReadOnlineKeepsItsMilliseconds()
        {
            // The decimal text 65 becomes the single byte 65 and not a wider value.
            Assert.Equal(new byte[] { 65 }, S7DataTypeBaseDefinition.DT_S7_CHAR.RawToByteStream("65"));

            // 1:02:03.004 as the controller sends it.
            var timeOfDay = new VPS7VariableValueTimeOfDay(null);
            // 3723004 ms = 3600000 + 120000 + 3000 + 4, which is 1 h, 2 min, 3 s and 4 ms, passed
            // as four bytes in BitConverter's order.
            Assert.Equal(new TimeSpan(0, 1, 2, 3, 4), timeOfDay.TryCast(BitConverter.GetBytes(3723004)));
        }

        [Fact]
        public void NegativeTime_IsShownSignedInEachFormat()
        {
            var variable = Variable(EVPS7VariableValueDisplayFormat.DecimalFormat);
            var time = new VPS7VariableValueIecTime(variable) { Value = TimeSpan.FromMilliseconds(-1500) };
            Assert.Equal("L#-1500", time.ValueAsDisplayFormat);
            Assert.Equal("T#-1S500MS", time.ValueAsS7Format);
            // Changing the format on the same variable changes the output, so the value reads the
            // format each time it is displayed.
            variable.DisplayFormat = EVPS7VariableValueDisplayFormat.HexFormat;
            // Minus 1500 as a 32-bit two's complement value: 2^32 − 1500, which is FFFFFA24 in
            // hex.
            Assert.Equal("DW#16#FFFFFA24", time.ValueAsDisplayFormat);
        }

        [Fact]
        public void NegativeTime_IsReadBackNegative()
        {
            // Three notations of a negative time: the sign after T#, the sign before T#, and the
            // sign before hh:mm:ss.
            Assert.Equal(-1500d, S7DataTypeBaseDefinition.DT_S7_TIME.RawToDouble("T#-1S500MS"));
            Assert.Equal(-1000d, S7DataTypeBaseDefinition.DT_S7_TIME.RawToDouble("-T#1S"));
            Assert.Equal(-1000d, S7DataTypeBaseDefinition.DT_S7_TIME.RawToDouble("-00:00:01"));

            var time = new VPS7VariableValueIecTime(Variable(EVPS7VariableValueDisplayFormat.DecimalFormat));
            Assert.Equal(TimeSpan.FromMilliseconds(-1500), time.TryCast("T#-1S500MS"));
        }

        [Fact]
        public void LowerCaseTimePrefix_IsParsed()
        {
            var time = new VPS7VariableValueIecTime(Variable(EVPS7VariableValueDisplayFormat.DecimalFormat));
            Assert.Equal(TimeSpan.FromSeconds(5), time.TryCast("t#5s"));
        }

        [Fact]
        public void CharacterText_ShorterThanTheOneBefore_DoesNotKeepItsCharacters()
        {
            var dword = new VPS7VariableValueUInt32(Variable(EVPS7VariableValueDisplayFormat.CharFormat));
            dword.TryCast("ABCD");
            // 'A' (41h) fills the low byte and 'B' (42h) the next one. The upper two bytes must be
            // zero, not left over from the earlier ABCD.
            Assert.Equal(0x4241u, dword.TryCast("AB"));

            var dint = new VPS7VariableValueInt32(Variable(EVPS7VariableValueDisplayFormat.CharFormat));
            dint.TryCast("ABCD");
            Assert.Equal(0x41, dint.TryCast("A"));
        }

        [Fact]
        public void RealTryParse_NonNumericText_Fails()
        {
            float value;
            Assert.True(S7DataTypeBaseDefinition.DT_S7_REAL.TryParse("1.5", out value));
            Assert.Equal(1.5f, value);
            // The out value after a failed parse is not checked.
            Assert.False(S7DataTypeBaseDefinition.DT_S7_REAL.TryParse("abc", out value));
        }
    }
}
