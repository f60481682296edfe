using System;
using System.Globalization;
using System.Linq;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the numeric S7 data types of a fixed size: range, size and the conversion between text and the
    /// S7 byte order (big endian).
    /// </summary>
    internal abstract class S7BigEndianNumber : S7DataTypeBaseDefinition
    {
        private readonly int _size;
        private readonly Type _valueType;

        protected S7BigEndianNumber(string tag, int size, Type valueType) : base(tag)
        {
            _size = size;
            _valueType = valueType;
        }

        public override int SizeInByte { get { return _size; } }

        public override Type ValueType { get { return _valueType; } }

        public override bool IsNumerical { get { return true; } }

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
            var bytes = ToBigEndian(ToBytes(value));
            return bytes.Skip(bytes.Length - _size).ToArray();
        }

        public override string ByteToValueString(byte[] arr)
        {
            if (arr == null || arr.Length < _size)
            {
                return null;
            }
            return FromBytes(ToBigEndian(arr.Take(_size).ToArray())).ToString(null, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value of the text in this machine's byte order; bytes above the size of the type are dropped.
        /// </summary>
        protected abstract byte[] ToBytes(string value);

        /// <summary>
        /// The value of the bytes of the type in this machine's byte order.
        /// </summary>
        protected abstract IFormattable FromBytes(byte[] bytes);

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
