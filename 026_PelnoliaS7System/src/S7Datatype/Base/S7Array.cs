namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the composed S7 data types (ARRAY, RECORD/STRUCT, STRING): they hold sub-items, no single value.
    /// </summary>
    internal class S7Array : S7DataTypeBaseDefinition
    {
        internal S7Array(string tag) : base(tag) { }

        public override bool IsArray { get { return true; } }

        public override bool IsStructure { get { return true; } }

        public override bool IsNumerical { get { return false; } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.STRUCTURE; } }

        public override EVPDatatypeContextMask ContextFlag { get { return EVPDatatypeContextMask.Structure; } }

        public override S7DataTypeBaseDefinition Clone() { return new S7Array(Tag); }
    }
}
