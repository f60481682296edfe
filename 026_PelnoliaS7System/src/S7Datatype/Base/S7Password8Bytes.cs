using System;
using System.Linq;
using System.Text;

namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// A password of eight ASCII characters; shorter texts are filled with blanks, longer ones cut.
    /// </summary>
    internal class S7Password8Bytes : S7DataTypeBaseDefinition
    {
        internal S7Password8Bytes(string tag) : base(tag) { }

        public override int SizeInByte { get { return 8; } }

        public override Type ValueType { get { return typeof(string); } }

        public override byte[] RawToByteStream(string value)
        {
            // Null is taken as empty and gives eight blanks; "abc" is written as "abc" followed by
            // five blanks, and only the first eight characters are kept.
            return Encoding.ASCII.GetBytes((value ?? string.Empty).PadRight(8).Substring(0, 8));
        }

        public override string ByteToValueString(byte[] arr)
        {
            // Fewer than eight bytes give null. Trailing blanks are removed, so a password that
            // ends in blanks reads back shorter.
            return arr == null || arr.Length < 8 ? null : Encoding.ASCII.GetString(arr.Take(8).ToArray()).TrimEnd(' ');
        }

        public override S7DataTypeBaseDefinition Clone() { return new S7Password8Bytes(Tag); }
    }
}
