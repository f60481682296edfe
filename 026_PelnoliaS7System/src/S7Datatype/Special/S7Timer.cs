using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// TIMER parameter: the two-byte number of a timer.
    /// </summary>
    internal class S7Timer : S7DataTypeBaseDefinition
    {
        internal S7Timer(string tag) : base(tag) { }

        public override int SizeInByte => 2;

        public override bool IsS7VariableType => true;

        /// <summary>
        /// S7Counter has the same size and context mask, so Type is the only thing here that tells
        /// a timer from a counter.
        /// </summary>
        public override EVPS7DataTypes Type => EVPS7DataTypes.TIMER;

        public override EVPDatatypeContextMask ContextFlag => EVPDatatypeContextMask.TimerCounter;

        public override S7DataTypeBaseDefinition Clone() { return new S7Timer(Tag); }

        public override string ToString() { return Tag; }
    }
}
