using System;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 2-byte signed S7 data types.
    /// </summary>
    internal class S7TwoByteSigned : S7BigEndianNumber
    {
        internal S7TwoByteSigned(string tag) : base(tag, 2, typeof(short)) { }

        public override double MinValue { get { return short.MinValue; } }

        public override double MaxValue { get { return short.MaxValue; } }

        /// <summary>
        /// The cast truncates toward zero, so "-3.7" gives -3.
        /// </summary>
        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes((short)RawToDouble(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToInt16(bytes, 0); }
    }
}
