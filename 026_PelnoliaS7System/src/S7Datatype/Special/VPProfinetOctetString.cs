/*
 * Converts between PROFINET octet-string text and a byte array as long as SizeInByte, which Clone
 * carries over. Parsing fills the array position by position; formatting prints every byte of the
 * array it is given.
 */
using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// PROFINET octet string: bytes shown as hexadecimal pairs separated by blanks, e.g. "0A FF".
    /// Its size is that of the parameter it describes.
    /// </summary>
    internal class VPProfinetOctetString : S7DataTypeBaseDefinition
    {
        internal VPProfinetOctetString(string tag) : base(tag) { }

        public override byte[] RawToByteStream(string value)
        {
            var result = new byte[SizeInByte];
            // Blanks, commas and semicolons all separate octets; null text counts as empty and
            // gives an all-zero array.
            var parts = (value ?? string.Empty).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Parts beyond SizeInByte are ignored, and positions without a part stay 0.
            for (var i = 0; i < parts.Length && i < result.Length; i++)
            {
                byte octet;
                // A part that is not hex leaves its byte 0; for example, "0A zz FF" with size 3
                // gives 0A 00 FF.
                if (byte.TryParse(parts[i].Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out octet))
                {
                    result[i] = octet;
                }
            }
            return result;
        }

        public override string ByteToValueString(byte[] arr)
        {
            // BitConverter gives "0A-FF", which becomes "0A FF".
            return arr == null ? null : BitConverter.ToString(arr).Replace('-', ' ');
        }

        public override S7DataTypeBaseDefinition Clone() { return new VPProfinetOctetString(Tag) { SizeInByte = SizeInByte }; }
    }
}
