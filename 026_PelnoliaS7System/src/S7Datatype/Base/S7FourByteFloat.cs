using System;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the 4-byte float S7 data types.
    /// </summary>
    internal class S7FourByteFloat : S7BigEndianNumber
    {
        internal S7FourByteFloat(string tag) : base(tag, 4, typeof(float)) { }

        public override bool IsDecimalPoint { get { return true; } }

        public override double MinValue { get { return float.MinValue; } }

        public override double MaxValue { get { return float.MaxValue; } }

        /// <summary>
        /// The cast to float keeps about seven significant digits, so "16777217" is stored as
        /// 16777216; values beyond float range become infinity.
        /// </summary>
        protected override byte[] ToBytes(string value) { return BitConverter.GetBytes((float)RawToDouble(value)); }

        protected override IFormattable FromBytes(byte[] bytes) { return BitConverter.ToSingle(bytes, 0); }
    }
}
