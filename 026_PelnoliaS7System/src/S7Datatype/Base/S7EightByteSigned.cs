using System;
using System.Globalization;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 8-byte signed data types.
    /// </summary>
    internal class S7EightByteSigned : S7BigEndianNumber
    {
        internal S7EightByteSigned(string tag) : base(tag, 8, typeof(long)) { }

        public override double MinValue { get { return long.MinValue; } }

        public override double MaxValue { get { return long.MaxValue; } }

        /// <summary>
        /// The value of the text, or 0 when it is no number of the type.
        /// </summary>
        public override double RawToDouble(string value) { return Parse(value); }

        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes(Parse(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToInt64(bytes, 0); }

        private static long Parse(string value)
        {
            long result;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public override S7DataTypeBaseDefinition Clone() { return new S7EightByteSigned(Tag); }
    }
}
