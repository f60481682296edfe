using System;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 2-byte unsigned S7 data types.
    /// </summary>
    internal class S7TwoByteUnsigned : S7BigEndianNumber
    {
        internal S7TwoByteUnsigned(string tag) : base(tag, 2, typeof(ushort)) { }

        public override double MinValue { get { return 0; } }

        public override double MaxValue { get { return 65535; } }

        /// <summary>
        /// The cast drops the fraction, so "100.9" gives 100.
        /// </summary>
        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes((ushort)RawToDouble(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToUInt16(bytes, 0); }
    }
}
