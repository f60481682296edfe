using System;
using System.Globalization;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 1-byte unsigned S7 data types: range, size and the conversion between text and the
    /// S7 byte order (big endian).
    /// </summary>
    internal class S7OneByte : S7DataTypeBaseDefinition
    {
        internal S7OneByte(string tag) : base(tag) { }

        public override int SizeInByte { get { return 1; } }

        public override Type ValueType { get { return typeof(byte); } }

        public override bool IsNumerical { get { return true; } }

        public override double MinValue { get { return 0; } }

        public override double MaxValue { get { return 255; } }

        /// <summary>
        /// The value of the text, or 0 when it is no number in the range of the type.
        /// </summary>
        public override double RawToDouble(string value)
        {
            double result;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) || result < MinValue || result > MaxValue)
            {
                return 0;
            }
            return result;
        }

        public override byte[] RawToByteStream(string value)
        {
            return new[] { (byte)RawToDouble(value) };
        }

        public override string ByteToValueString(byte[] arr)
        {
            if (arr == null || arr.Length < 1)
            {
                return null;
            }
            return arr[0].ToString(CultureInfo.InvariantCulture);
        }
    }
}
