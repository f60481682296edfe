/*
 * Parses text into a byte for the BYTE type, in decimal or in hexadecimal after a B#16# prefix.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S7Byte : S7OneByte
    {
        #region CONSTRUCTOR
        internal S7Byte(string tag) : base(tag) { }
        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }
        public override string DatatypeDescription { get { return Langloader.GetText(20000149); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.BYTE; } }

        #endregion PROPERTIES

        #region PUBLIC METHODS

        public override S7DataTypeBaseDefinition Clone() { return new S7Byte(Tag); }

        public override String ToString() { return @"BYTE"; }


        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            if (typeof(TType) == typeof(byte))
            {

                // The prefix is found and removed wherever it appears, and only its presence
                // switches parsing to hexadecimal. So "B#16#FF" gives 255, while "FF" fails as
                // decimal. Values above 255 fail in either form.
                var isHex = valueAsString.IndexOf("B#16#", StringComparison.Ordinal) >= 0;
                valueAsString = valueAsString.Replace(@"B#16#", @"");
                Byte ui;
                if (Byte.TryParse(valueAsString, isHex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out ui))
                {
                    value = (TType)Convert.ChangeType(ui, TypeCode.Byte);
                    return true;
                }
            }
            return false;
        }
        #endregion PUBLIC METHODS

    }
}
