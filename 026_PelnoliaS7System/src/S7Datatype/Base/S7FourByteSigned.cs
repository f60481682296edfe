using System;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 4-byte signed S7 data types.
    /// </summary>
    internal class S7FourByteSigned : S7BigEndianNumber
    {
        internal S7FourByteSigned(string tag) : base(tag, 4, typeof(int)) { }

        public override double MinValue { get { return int.MinValue; } }

        public override double MaxValue { get { return int.MaxValue; } }

        /// <summary>
        /// The cast truncates toward zero, so "2.9" gives 2 and "-2.9" gives -2.
        /// </summary>
        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes((int)RawToDouble(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToInt32(bytes, 0); }
    }
}
