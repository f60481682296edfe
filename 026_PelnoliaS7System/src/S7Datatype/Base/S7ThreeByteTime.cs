using System;
using System.Globalization;
using System.Linq;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// A time held in three bytes (big endian), read and written as its number.
    /// </summary>
    internal class S7ThreeByteTime : S7DataTypeBaseDefinition
    {
        internal S7ThreeByteTime(string tag) : base(tag) { }

        public override int SizeInByte { get { return 3; } }

        public override Type ValueType { get { return typeof(uint); } }

        public override bool IsNumerical { get { return true; } }

        public override double MaxValue { get { return 0xFFFFFF; } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.TIME; } }

        /// <summary>
        /// The value of the text, or 0 when it is no number in the range of the type.
        /// </summary>
        public override double RawToDouble(string value)
        {
            uint result;
            return uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) && result <= MaxValue ? result : 0;
        }

        public override byte[] RawToByteStream(string value)
        {
            var number = (uint)RawToDouble(value);
            return new[] { (byte)(number >> 16), (byte)(number >> 8), (byte)number };
        }

        public override string ByteToValueString(byte[] arr)
        {
            if (arr == null || arr.Length < 3)
            {
                return null;
            }
            return ((arr[0] << 16) | (arr[1] << 8) | arr[2]).ToString(CultureInfo.InvariantCulture);
        }

        public override S7DataTypeBaseDefinition Clone() { return new S7ThreeByteTime(Tag); }
    }
}
