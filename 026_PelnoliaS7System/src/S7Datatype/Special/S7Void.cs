using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// VOID return value: no bytes.
    /// </summary>
    internal class S7Void : S7DataTypeBaseDefinition
    {
        internal S7Void(string tag) : base(tag) { }

        /// <summary>
        /// Zero bytes: a VOID return value takes no room, and the Return mask ties it to return
        /// values.
        /// </summary>
        public override int SizeInByte => 0;

        public override bool IsS7VariableType => true;

        public override EVPS7DataTypes Type => EVPS7DataTypes.VOID;

        public override EVPDatatypeContextMask ContextFlag => EVPDatatypeContextMask.Return;

        public override S7DataTypeBaseDefinition Clone() { return new S7Void(Tag); }

        public override string ToString() { return Tag; }
    }
}
