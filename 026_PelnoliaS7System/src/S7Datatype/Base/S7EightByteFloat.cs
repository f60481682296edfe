using System;
using System.Globalization;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 8-byte floating point data types.
    /// </summary>
    internal class S7EightByteFloat : S7BigEndianNumber
    {
        internal S7EightByteFloat(string tag) : base(tag, 8, typeof(double)) { }

        public override bool IsDecimalPoint { get { return true; } }

        public override double MinValue { get { return double.MinValue; } }

        public override double MaxValue { get { return double.MaxValue; } }

        /// <summary>
        /// The value of the text, or 0 when it is no number of the type.
        /// </summary>
        public override double RawToDouble(string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes(RawToDouble(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToDouble(bytes, 0); }

        public override S7DataTypeBaseDefinition Clone() { return new S7EightByteFloat(Tag); }
    }
}
