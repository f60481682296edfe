using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Composed
{
    /// <summary>
    /// Instance of an SFB declared as variable: a structure of the block's interface whose size
    /// and count are set from outside.
    /// </summary>
    internal class S7SFB : S7Struct
    {
        internal S7SFB(string tag, string shorttag) : base(tag, shorttag) { }

        public override bool IsFixed { get { return true; } }

        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.SFB; } }

        public override string ViewStyleRessource { get { return "instanceDatatypeStyle"; } }

        public override string UICaption { get { return "SFB"; } }

        public override S7DataTypeBaseDefinition.EVPDatatypeContextMask ContextFlag { get { return S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance | S7DataTypeBaseDefinition.EVPDatatypeContextMask.FbRef; } }

        public override S7DataTypeBaseDefinition Clone() { return new S7SFB(Tag, ShortTag) { CountValues = CountValues, SizeInByte = SizeInByte }; }

        public override String ToString() { return "SFB"; }
    }
}
