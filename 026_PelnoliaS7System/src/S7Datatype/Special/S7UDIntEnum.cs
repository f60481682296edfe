using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// Four-byte unsigned type whose values are the entries of a value list; stored like its base type.
    /// </summary>
    internal class S7UDIntEnum : S7FourByteUnsigned
    {
        internal S7UDIntEnum(string tag) : base(tag) { }

        public override S7DataTypeBaseDefinition Clone() { return new S7UDIntEnum(Tag); }
    }
}
