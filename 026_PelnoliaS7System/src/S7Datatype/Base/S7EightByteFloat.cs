using System;
using System.Globalization;
using System.Linq;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 8-byte floating point data types: range, size and the conversion between text and the
    /// S7 byte order (big endian).
    /// </summary>
    internal class S7EightByteFloat : S7DataTypeBaseDefinition
    {
        internal S7EightByteFloat(string tag) : base(tag) { }

        public override int SizeInByte { get { return 8; } }

        public override Type ValueType { get { return typeof(double); } }

        public override bool IsNumerical { get { return true; } }

        public override double MinValue { get { return double.MinValue; } }

        public override bool IsDecimalPoint { get { return true; } }

        public override double MaxValue { get { return double.MaxValue; } }

        /// <summary>
        /// The value of the text, or 0 when it is no number of the type.
        /// </summary>
        public override double RawToDouble(string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? (double)result : 0;
        }

        public override byte[] RawToByteStream(string value)
        {
            double result;
            if (!(double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)))
            {
                result = 0;
            }
            return ToBigEndian(BitConverter.GetBytes(result));
        }

        public override string ByteToValueString(byte[] arr)
        {
            if (arr == null || arr.Length < 8)
            {
                return null;
            }
            return BitConverter.ToDouble(ToBigEndian(arr.Take(8).ToArray()), 0).ToString(CultureInfo.InvariantCulture);
        }

        private static byte[] ToBigEndian(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public override S7DataTypeBaseDefinition Clone() { return new S7EightByteFloat(Tag); }
    }
}
