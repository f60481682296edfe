/*
 * Parses text into a 32-bit signed integer for the DINT type after dropping the L# prefix.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S7DInt : S7FourByteSigned
    {
        #region CONSTRUCTOR
        internal S7DInt(string tag) : base(tag) { }
        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000152); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.DINT; } }

        #endregion PROPERTIES

        #region PUBLIC METHODS


        public override S7DataTypeBaseDefinition Clone() { return new S7DInt(Tag); }

        public override String ToString() { return @"DINT"; }

        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            // TType must be exactly int; any other type returns false with the default value.
            if (typeof(TType) == typeof(int))
            {
                // Both letter cases of the prefix are removed wherever they occur, so "L#-5" gives
                // -5. Hexadecimal text is not accepted, and values outside the Int32 range fail.
                valueAsString = valueAsString.Replace(@"L#", @"").Replace(@"l#", @"");
                Int32 ui;
                if (Int32.TryParse(valueAsString, NumberStyles.Integer, CultureInfo.InvariantCulture, out ui)) 
                {
                    value = (TType)Convert.ChangeType(ui, TypeCode.Int32);
                    return true;
                }
            }
            return false;
        }
        #endregion PUBLIC METHODS

    }
}
