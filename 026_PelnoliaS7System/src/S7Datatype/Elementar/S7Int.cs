/*
 * Parses text into a 16-bit signed integer for the INT type.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S7Int : S7TwoByteSigned
    {
        #region CONSTRUCTOR
        internal S7Int(string tag) : base(tag) { }
        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000154); } }
        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.INT; } }

        #endregion PROPERTIES

        #region PUBLIC METHODS


        public override S7DataTypeBaseDefinition Clone() { return new S7Int(Tag); }

        public override String ToString() { return @"INT"; }

        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            // TType must be exactly Int16. Only decimal text with an optional sign is accepted,
            // with no prefix stripping, so "-32768" parses but "32768" and prefixed text fail. The
            // invariant culture keeps parsing independent of machine settings.
            if (typeof(TType) == typeof(Int16))
            {
                Int16 ui;
                if (Int16.TryParse(valueAsString, NumberStyles.Integer, CultureInfo.InvariantCulture, out ui))
                {
                    value = (TType)Convert.ChangeType(ui, TypeCode.Int16);
                    return true;
                }
            }
            return false;
        }
        #endregion PUBLIC METHODS

    }
}
