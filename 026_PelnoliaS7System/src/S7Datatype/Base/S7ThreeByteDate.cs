using System;
using System.Globalization;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// A date held in three bytes (big endian), read and written as its number.
    /// </summary>
    internal class S7ThreeByteDate : S7BigEndianNumber
    {
        internal S7ThreeByteDate(string tag) : base(tag, 3, typeof(uint)) { }

        public override double MaxValue { get { return 0xFFFFFF; } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.DATE; } }

        /// <summary>
        /// The value of the text, or 0 when it is no number in the range of the type.
        /// </summary>
        public override double RawToDouble(string value)
        {
            uint result;
            return uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) && result <= MaxValue ? result : 0;
        }

        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes((uint)RawToDouble(value)); }

        protected override IFormattable FromBytes(byte[] bytes)
        {
            bytes = ToBigEndian(bytes);
            return (bytes[0] << 16) | (bytes[1] << 8) | bytes[2];
        }

        public override S7DataTypeBaseDefinition Clone() { return new S7ThreeByteDate(Tag); }
    }
}
