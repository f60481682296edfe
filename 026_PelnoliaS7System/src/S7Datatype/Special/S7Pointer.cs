using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// POINTER parameter: six bytes (block number and area pointer).
    /// </summary>
    internal class S7Pointer : S7DataTypeBaseDefinition
    {
        internal S7Pointer(string tag) : base(tag) { }

        public override int SizeInByte => 6;

        public override bool IsS7VariableType => true;

        public override EVPS7DataTypes Type => EVPS7DataTypes.POINTER;

        /// <summary>
        /// POINTER gets its own context mask, so a mask check keeps it apart from the TIMER and
        /// COUNTER parameters.
        /// </summary>
        public override EVPDatatypeContextMask ContextFlag => EVPDatatypeContextMask.Pointer;

        public override S7DataTypeBaseDefinition Clone() { return new S7Pointer(Tag); }

        public override string ToString() { return Tag; }
    }
}
