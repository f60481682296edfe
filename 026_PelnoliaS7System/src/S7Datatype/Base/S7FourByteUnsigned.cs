using System;
using System.Globalization;
using System.Linq;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 4-byte unsigned S7 data types: range, size and the conversion between text and the
    /// S7 byte order (big endian).
    /// </summary>
    internal class S7FourByteUnsigned : S7DataTypeBaseDefinition
    {
        internal S7FourByteUnsigned(string tag) : base(tag) { }

        public override int SizeInByte { get { return 4; } }

        public override Type ValueType { get { return typeof(uint); } }

        public override bool IsNumerical { get { return true; } }

        public override double MinValue { get { return 0; } }

        public override double MaxValue { get { return uint.MaxValue; } }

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
            return ToBigEndian(BitConverter.GetBytes((uint)RawToDouble(value)));
        }

        public override string ByteToValueString(byte[] arr)
        {
            if (arr == null || arr.Length < 4)
            {
                return null;
            }
            return BitConverter.ToUInt32(ToBigEndian(arr.Take(4).ToArray()), 0).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns bytes of this machine's order into the S7 order and back.
        /// </summary>
        protected static byte[] ToBigEndian(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
    }
}
