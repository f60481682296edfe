/*
 * Parses text into a 32-bit unsigned integer for the DWORD type, in decimal or in hexadecimal
 * after a DW#16# prefix.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S7DWord : S7FourByteUnsigned
    {
        #region CONSTRUCTOR
        internal S7DWord(string tag) : base(tag) { }
        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000153); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.DWORD; } }

        #endregion PROPERTIES

        #region PUBLIC METHODS


        public override S7DataTypeBaseDefinition Clone() { return new S7DWord(Tag); }

        public override String ToString() { return @"DWORD"; }
        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            if (typeof(TType) == typeof(UInt32))
            {

                // Only the prefix selects hexadecimal: "DW#16#FFFFFFFF" gives 4294967295, while
                // "FFFFFFFF" alone fails as decimal. Negative numbers fail because they lie
                // outside the UInt32 range.
                var isHex = valueAsString.IndexOf("DW#16#", StringComparison.Ordinal) >= 0;
                valueAsString = valueAsString.Replace(@"DW#16#", @"");
                UInt32 ui;
                if (UInt32.TryParse(valueAsString, isHex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out ui))
                {
                    value = (TType)Convert.ChangeType(ui, TypeCode.UInt32);
                    return true;
                }
            }
            return false;
        }

        #endregion PUBLIC METHODS

    }
}
