using System;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 4-byte unsigned S7 data types.
    /// </summary>
    internal class S7FourByteUnsigned : S7BigEndianNumber
    {
        internal S7FourByteUnsigned(string tag) : base(tag, 4, typeof(uint)) { }

        public override double MinValue { get { return 0; } }

        public override double MaxValue { get { return uint.MaxValue; } }

        /// <summary>
        /// The cast drops the fraction, so "7.8" gives 7; BitConverter writes the bytes in the byte
        /// order of the running machine.
        /// </summary>
        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes((uint)RawToDouble(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToUInt32(bytes, 0); }
    }
}
