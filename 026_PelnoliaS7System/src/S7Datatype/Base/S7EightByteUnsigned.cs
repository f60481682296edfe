using System;
using System.Globalization;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 8-byte unsigned data types.
    /// </summary>
    internal class S7EightByteUnsigned : S7BigEndianNumber
    {
        internal S7EightByteUnsigned(string tag) : base(tag, 8, typeof(ulong)) { }

        public override double MaxValue { get { return ulong.MaxValue; } }

        /// <summary>
        /// The value of the text, or 0 when it is no number of the type.
        /// </summary>
        public override double RawToDouble(string value) { return Parse(value); }

        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes(Parse(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToUInt64(bytes, 0); }

        private static ulong Parse(string value)
        {
            ulong result;
            return ulong.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public override S7DataTypeBaseDefinition Clone() { return new S7EightByteUnsigned(Tag); }
    }
}
