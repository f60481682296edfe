/*
 * Converts text to a single-precision REAL value, read as a decimal float or as hexadecimal digits
 * after HexPrefix.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{

    internal class S7Real : S7FourByteFloat
    {
        #region CONSTRUCTOR
        internal S7Real(string tag) : base(tag) { }
        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000155); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.REAL; } }

        #endregion PROPERTIES

        #region PUBLIC METHODS


        public override S7DataTypeBaseDefinition Clone() { return new S7Real(Tag); }

        public override String ToString() { return @"REAL"; }


        public override Double RawToDouble(string value)
        {
            // The hex digits are read as an unsigned integer whose numeric value becomes the
            // result. So digits "10" give 16.0, not the float their bit pattern would spell.
            // Digits that are not valid hex make UInt32.Parse throw.
            if (value.StartsWith(HexPrefix))
            {
                value = value.Remove(0, HexPrefix.Length);
                UInt32 hexValue = UInt32.Parse(value, NumberStyles.HexNumber);
                return float.Parse(hexValue.ToString(CultureInfo.InvariantCulture), NumberStyles.Integer);
            }
            float ret;
            // Text that cannot be parsed becomes 0.
            return !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out ret) ? 0 : ret;

        }

        /// <summary>
        /// Succeeds only for Single. Text with HexPrefix is accepted without checking its digits,
        /// and the value always comes from RawToDouble.
        /// </summary>
        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            float ret;
            if (typeof(TType) == typeof(Single) &&
                (valueAsString.StartsWith(HexPrefix) || float.TryParse(valueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out ret)))
            {
                value = (TType)Convert.ChangeType(RawToDouble(valueAsString), TypeCode.Single); //we always convert to double anyway
                return true;
            }
            return false;
        }
        #endregion PUBLIC METHODS
    }
}
