using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// ANY pointer parameter: ten bytes (syntax id, type, count, block number, area pointer).
    /// </summary>
    internal class S7Any : S7DataTypeBaseDefinition
    {
        internal S7Any(string tag) : base(tag) { }

        public override int SizeInByte => 10;

        public override bool IsS7VariableType => true;

        public override EVPS7DataTypes Type => EVPS7DataTypes.ANY;

        public override EVPDatatypeContextMask ContextFlag => EVPDatatypeContextMask.AnyPointer;

        public override S7DataTypeBaseDefinition Clone() { return new S7Any(Tag); }

        public override string ToString() { return Tag; }
    }
}
