/*
 * Describes the S7 STRING datatype. Values are written as UTF-8 bytes and read back with ASCII
 * decoding, with NUL padding trimmed.
 */
using System;
using System.Text;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Composed
{
    internal class S7String : S7Array
    {
        internal S7String(string tag) : base(tag) {}

        public override int SizeInByte { get { return 1; } }

        public override int CountValues { get { return 1; } }

        public override bool IsNumerical { get { return false; } }

        public override Type ValueType { get { return typeof(string); } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000144); } }

        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.STRING; } }

        public override bool IsS7VariableType { get { return true; } }

        public override string ViewStyleRessource { get { return "stringDatatypeStyle"; } }

        public override S7DataTypeBaseDefinition.EVPDatatypeContextMask ContextFlag { get { return S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array | S7DataTypeBaseDefinition.EVPDatatypeContextMask.String; } }

        public override S7DataTypeBaseDefinition Clone()
        {
            return new S7String(Tag) { CountValues = CountValues, SizeInByte = SizeInByte};
        }

        /// <summary>
        /// Encoding also assigns the byte count to SizeInByte and the character count to
        /// CountValues. These differ for non-ASCII text, so "ä" gives 2 bytes and 1 character.
        /// </summary>
        public override byte[] RawToByteStream(string value)
        {
            byte[] arr = Encoding.UTF8.GetBytes(value);

            SizeInByte = arr.Length;
            CountValues = value.Length;

            return arr;
        }

        public override string ByteToValueString(byte[] arr)
        {
            // NUL characters are trimmed from both ends, so a zero-padded buffer yields just the
            // text. Bytes above 0x7F decode as '?'.
            return new ASCIIEncoding().GetString(arr).Trim(new[] { '\0' });
        }
    }
}
