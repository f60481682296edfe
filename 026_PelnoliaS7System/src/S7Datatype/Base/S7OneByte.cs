using System;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 1-byte unsigned S7 data types.
    /// </summary>
    internal class S7OneByte : S7BigEndianNumber
    {
        internal S7OneByte(string tag) : base(tag, 1, typeof(byte)) { }

        public override double MinValue { get { return 0; } }

        public override double MaxValue { get { return 255; } }

        /// <summary>
        /// The cast drops the fraction, so "12.7" gives 12.
        /// </summary>
        protected override byte[] ToBytes(string value) { return new[] { (byte)RawToDouble(value) }; }

        protected override IFormattable FromBytes(byte[] bytes) { return bytes[0]; }
    }
}
