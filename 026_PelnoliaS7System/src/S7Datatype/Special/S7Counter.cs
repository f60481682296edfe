using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// COUNTER parameter: the two-byte number of a counter.
    /// </summary>
    internal class S7Counter : S7DataTypeBaseDefinition
    {
        internal S7Counter(string tag) : base(tag) { }

        public override int SizeInByte => 2;

        public override bool IsS7VariableType => true;

        /// <summary>
        /// S7Timer has the same size and context mask, so Type is the only thing here that tells a
        /// counter from a timer.
        /// </summary>
        public override EVPS7DataTypes Type => EVPS7DataTypes.COUNTER;

        public override EVPDatatypeContextMask ContextFlag => EVPDatatypeContextMask.TimerCounter;

        public override S7DataTypeBaseDefinition Clone() { return new S7Counter(Tag); }

        public override string ToString() { return Tag; }
    }
}
