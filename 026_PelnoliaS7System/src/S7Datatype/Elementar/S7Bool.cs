/*
 * Handles the BOOL type: text becomes 1 or 0 and a single byte, and a byte becomes True or False
 * text.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S7Bool : S7OneBool
    {
        #region CONSTRUCTOR
        internal S7Bool(string tag) : base(tag) { }
        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsBoolean { get { return true; } }

        public override bool IsNumerical { get { return true; } }

        public override int CountValues { get { return 1; } }

        public override int SizeInByte { get { return 0; } }

        public override Type ValueType { get { return typeof(Boolean); } }
        public override string DatatypeDescription { get { return Langloader.GetText(20000148); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.BOOL; } }

        public override bool IsS7VariableType { get { return true; } }
        #endregion PROPERTIES

        #region PUBLIC METHODS


        public override S7DataTypeBaseDefinition Clone() { return new S7Bool(Tag); }

        /// <summary>
        /// Writes one byte: 1 for text that RawToDouble reads as true and 0 for anything else.
        /// </summary>
        public override Byte[] RawToByteStream(string value) { return new[] { (byte)this.RawToDouble(value) }; }
        /// <summary>
        /// Only the first byte is read; any nonzero value gives "True".
        /// </summary>
        public override String ByteToValueString(Byte[] arr) { return BitConverter.ToBoolean(arr, 0).ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// Yields 1 for "true" in any letter case or for exactly "1". Every other text, including "
        /// 1" with a space, yields 0.
        /// </summary>
        public override Double RawToDouble(string value)
        {
            var retValue = 0d;
            if (string.Compare(bool.TrueString, value, StringComparison.OrdinalIgnoreCase) == 0) retValue = 1;
            if (string.Compare(@"1", value, StringComparison.OrdinalIgnoreCase) == 0) retValue = 1;
            return retValue;
        }
        /// <summary>
        /// Returns null for exactly "True" or "False" in that letter case, and an error message
        /// otherwise. So "true" is rejected here, though RawToDouble accepts it.
        /// </summary>
        public override string TryParse(string valueAsString)
        {
            var convert = valueAsString.Equals(bool.TrueString);
            if (valueAsString.Equals(bool.FalseString)) convert = !convert;
            else if (!convert)
            {
                return @"Illegal characters";
            }
            return null;
        }
        /// <summary>
        /// For bool this succeeds on any text: trimmed "true" in any case, or an exact "1", gives
        /// true, and everything else gives false. Other TType values fail.
        /// </summary>
        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            if (typeof(TType) == typeof(bool))
            {
                bool convert = string.Compare(bool.TrueString, valueAsString.Trim(), StringComparison.OrdinalIgnoreCase) == 0;
                if (string.Compare(@"1", valueAsString, StringComparison.OrdinalIgnoreCase) == 0) convert = true;
                value = (TType)Convert.ChangeType(convert, TypeCode.Boolean);
                return true;
            }
            return false;
        }
        public override String ToString() { return @"BOOL"; }

        #endregion PUBLIC METHODS

    }
}
