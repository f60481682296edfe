/*
 * Describes an S7 STRUCT datatype entry: a non-fixed, non-array structure whose values are typed
 * as object, captioned STRUCT and flagged for the structure context.
 */
using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Composed
{
    internal class S7Struct : S7DataTypeBaseDefinition
    {
        /// <summary>
        /// The short tag is stored, but the caption stays the fixed text STRUCT.
        /// </summary>
        internal S7Struct(string tag, string shorttag) : base(tag, null) { ShortTag = shorttag; }

        public override Type ValueType { get { return typeof(object); } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000145); } }

        public override bool IsFixed { get { return false; } }

        public override bool IsArray { get { return false; } }

        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE; } }

        public override bool IsS7VariableType { get { return true; } }

        public override bool IsStructure { get { return true; } }

        public override string ViewStyleRessource { get { return "defaultDatatypeStyle"; } }

        public override string UICaption { get { return "STRUCT"; } }

        public override S7DataTypeBaseDefinition.EVPDatatypeContextMask ContextFlag { get { return S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure ; } }

        public override S7DataTypeBaseDefinition Clone()
        {
            // CountValues and SizeInByte are carried over, so a clone keeps the size assigned to
            // the original.
            return new S7Struct(Tag,ShortTag) { CountValues = CountValues, SizeInByte = SizeInByte};
        }

        public override string ToString()
        {
            return "STRUCT";
        }
    }
}
