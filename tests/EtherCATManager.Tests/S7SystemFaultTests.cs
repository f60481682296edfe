namespace EtherCATManager.Tests
{
    using System.Linq;
    using System.Reflection;

    using Pelnolia.S7System;
    using Pelnolia.S7System.Consistency.CodeAnalyzer;
    using Pelnolia.S7System.Enumeration;
    using Pelnolia.S7System.Extension;
    using Pelnolia.S7System.S7Datatype;
    using Pelnolia.S7System.S7Value;
    using Pelnolia.S7System.S7Variable;

    using Xunit;

    /// <summary>
    /// S7 values as the variable tables enter them, operands as the cross-reference analysis types
    /// them, and the pointer check that a pointer variable's start value goes through.
    /// </summary>
    public class S7SystemFaultTests
    {
        [Fact]
        public void DigitTextCastsToBoolean_AndARepeatGroupKeepsItsSlotsBeforePlainValues()
        {
            var value = new VPS7VariableValueBool(null);
            // Digit text casts to Boolean: "1" is true and "0" is false.
            Assert.True(value.CastTo<bool>("1"));
            Assert.False(value.CastTo<bool>("0"));

            var array = new VPS7VariableBase();
            // Four slots. The data type's setters raise WPF notifications, so the count is set as
            // loading leaves it.
            typeof(VPS7DataType).GetField("_capacity", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(array.DataType, 4u);
            // "2(7)" repeats 7 into slots 0 and 1. 5 and 6 follow in slots 2 and 3, for all four
            // slots.
            var initial = new VPS7VariableValueAoT(array) { Value = "2(7),5,6" };

            // Ordered by key so the check goes by slot index, not by enumeration order.
            Assert.Equal(new object[] { "7", "7", "5", "6" }, initial.GetAoTInitialValues(null).OrderBy(e => e.Key).Select(e => e.Value));
        }

        [Fact]
        public void OnlyAbsoluteAddressesAreTypedAsPeripheryMemoryOrTimer()
        {
            // A space between the area and the number is allowed.
            Assert.True(VPPeripheryHelper.IsAbsoluteInputOutputOperand("IW 4"));
            Assert.True(VPPeripheryHelper.IsAbsolutePeripheryOperand("PIW256"));
            // A symbol that begins like an area letter is not an absolute address.
            Assert.False(VPPeripheryHelper.IsAbsoluteInputOutputOperand("ID_Sensor"));
            // An area without a number is not an address.
            Assert.False(VPPeripheryHelper.IsAbsolutePeripheryOperand("PEW"));

            var analyzer = new VPCodeAnalyzerTextBased(null, null);
            // Private method reached by reflection. Renaming it breaks this test only at run time.
            var typeOf = typeof(VPCodeAnalyzerBase).GetMethod("AnalyseOperandWhichHasNoSymbolicCorrespondence", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(EVPS7VariableOperandType.Memory, typeOf.Invoke(analyzer, new object[] { "MW 4" }));
            Assert.Equal(EVPS7VariableOperandType.Timer, typeOf.Invoke(analyzer, new object[] { "T 5" }));
            Assert.Equal(EVPS7VariableOperandType.UnKnown, typeOf.Invoke(analyzer, new object[] { "Motor" }));
            // A time literal begins with T but is not a timer operand.
            Assert.Equal(EVPS7VariableOperandType.UnKnown, typeOf.Invoke(analyzer, new object[] { "T#5S" }));
        }

        [Fact]
        public void PointerToAQuotedSymbol_IsAValidPointer_AndIsExtractedFromTheText()
        {
            Assert.True(VPS7PointerHelper.IsValidPointerStream("P#\"Motor\"", false));
            // Extraction stops after the closing quote and drops the trailing text.
            Assert.Equal("P#\"Motor\"", VPS7PointerHelper.GetValidPointerStream("P#\"Motor\" X", false));
        }
    }
}
