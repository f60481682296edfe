/*
 * Describes the S7 WORD type as a two-byte unsigned value whose text parses to UInt16, in decimal
 * or, with a W#16# prefix, in hex.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S7Word : S7TwoByteUnsigned
    {
        internal S7Word(string tag) : base(tag) { }

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000158); } }

        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.WORD; } }

        public override S7DataTypeBaseDefinition Clone()
        {
            return new S7Word(Tag);
        }

        public override string ToString()
        {
            return "WORD";
        }

        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            if (typeof(TType) == typeof(UInt16))
            {
                // The prefix switches the number style, so W#16#FF gives 255 while plain 1234 is
                // read as decimal. Values above 65535 or other target types return false.
                var isHex = valueAsString.IndexOf("W#16#", StringComparison.Ordinal) >= 0;
                valueAsString = valueAsString.Replace("W#16#", "");
                UInt16 res;
                if (UInt16.TryParse(valueAsString, isHex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out res))
                {
                    value = (TType)Convert.ChangeType(res, TypeCode.UInt16);
                    return true;
                }
            }
            return false;
        }

    }
}
