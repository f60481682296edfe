/*
 * Builds and reads the binary image of an OB61 extension sub-block. CreateBinary writes a fixed
 * byte layout into a fresh Binary and splices the values of an IVPOb61Settings object in at fixed
 * places. ExtractBinaryStream keeps a received stream as Binary and copies the same fields out of
 * it into the properties, which ToExtendedString prints as text. Both build methods replace Binary
 * through CreateBinaryDefault first, so nothing from an earlier call remains.
 */
using System.Text;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    internal class VPS7Sdb0Ob61ExtensionBlock : VPS7SystemDataSubBlock, IVPS7ExtendedInformationData
    {
        public int BlockId { get; set; }

        /// <summary>
        /// Null until CreateBinary or ExtractBinaryStream has assigned Binary.
        /// </summary>
        public byte[] Bytes
        {
            get { return Binary == null ? null : Binary.Bytes; }
        }

        public byte Ob6XNumber { get; set; }
        public byte CyclicFactor { get; set; }
        public byte TiToModi { get; set; }
        public uint TimeTi { get; set; }
        public uint TimeTo { get; set; }
        public byte ObPriority { get; set; }
        public byte IoSystemNumber { get; set; }
        public byte TpaNumber { get; set; }

        /// <summary>
        /// Most single-byte settings are padded with three zero bytes, so they start four bytes
        /// apart. The settings land at offsets 32 (Ob6XNumber), 36 (CyclicFactor), 68 (TiToModi),
        /// 72 (TimeTi), 84 (TimeTo), 108 (ObPriority), 112 (IoSystemNumber) and 116 (TpaNumber) of
        /// a 176-byte result.
        /// </summary>
        internal void CreateBinary(IVPOb61Settings ob61Settings)
        {
            CreateBinaryDefault();
            Binary.AppendBytes(new byte[] { 0x00, 0x00, 0x00, 0xB0 });
            Binary.AppendBytes(new byte[] { 0x02, 0x00 });
            Binary.AppendBytes(new byte[] { 0x0B, 0x00, 0x4B, 0xB5, 0x01, 0x00, 0x4C, 0xFF, 0xFF, 0x01, 0x00 });
            Binary.AppendBytes(new byte[] { 0x9F, 0x00 });
            Binary.AppendBytes(new byte[] { 0xB1, 0xB6, 0x01, 0x00, 0x4D, 0x7C, 0x15, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00 });
            Binary.AppendByte(ob61Settings.Ob6XNumber);
            Binary.AppendZeroBytes(3);
            Binary.AppendByte(ob61Settings.CyclicFactor);
            Binary.AppendBytes(new byte[]
            {
                0x00, 0x00, 0x00, 0x40, 0x42, 0x0F, 0x00, 0x20,
                0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01,
                0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0xA8,
                0x61, 0x00, 0x00, 0xA8, 0x61, 0x00, 0x00
            });
            Binary.AppendByte(ob61Settings.TiToModi);
            Binary.AppendZeroBytes(3);
            // In C#'s default unchecked context the uint-to-int cast keeps all 32 bits, so values
            // above int.MaxValue reach AppendFourBytes with the same bit pattern.
            Binary.AppendFourBytes((int) ob61Settings.TimeTi);
            Binary.AppendBytes(new byte[] { 0x01, 0x00, 0x00, 0x00, 0x40, 0x42, 0x0F, 0x00 });
            Binary.AppendFourBytes((int) ob61Settings.TimeTo);
            Binary.AppendBytes(new byte[] { 0xB0, 0x5E, 0x00, 0x00, 0x40, 0x42, 0x0F, 0x00, 0x01, 0x00, 0x00, 0x00 });
            Binary.AppendFourBytes(0);
            Binary.AppendBytes(new byte[] { 0x01, 0x7C, 0xCC, 0x00 });
            Binary.AppendByte(ob61Settings.ObPriority);
            Binary.AppendZeroBytes(3);
            Binary.AppendByte(ob61Settings.IoSystemNumber);
            Binary.AppendZeroBytes(3);
            Binary.AppendByte(ob61Settings.TpaNumber);
            Binary.AppendBytes(new byte[]
            {
                0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
            });
            Binary.AppendBytes(new byte[]
            {
                0x4F, 0x42, 0x36, 0x31, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x08, 0x6D, 0x40, 0x0C, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x01, 0x28,
                0x92, 0x85, 0x0C
            });
        }

        /// <summary>
        /// Each offset read here is 19 less than where CreateBinary writes the same field, for
        /// example TpaNumber at 97 here against 116 there. The two layouts line up only when the
        /// stream passed in begins at byte 19 of that layout.
        /// </summary>
        public void ExtractBinaryStream(byte[] stream)
        {
            CreateBinaryDefault();
            Binary.Bytes = stream;
            // Fields are read only when the stream has more than 98 bytes, which covers index 97.
            // A shorter stream still becomes Binary but leaves every property at its previous
            // value.
            if (stream.Length > 98)
            {
                Ob6XNumber = stream[13];
                CyclicFactor = stream[17];
                TiToModi = stream[49];
                TimeTi = ByteHelper.Instance.MakeUInt32(stream[53], stream[54], stream[55], stream[56]);
                TimeTo = ByteHelper.Instance.MakeUInt32(stream[65], stream[66], stream[67], stream[68]);
                ObPriority = stream[89];
                IoSystemNumber = stream[93];
                TpaNumber = stream[97];
            }
        }

        public string ToExtendedString()
        {
            var builder = new StringBuilder();
            builder.AppendLine("OB61 Extension:");
            builder.AppendLine(string.Format("Ob6XNumber: {0}", Ob6XNumber));
            builder.AppendLine(string.Format("CyclicFactor: {0}", CyclicFactor));
            builder.AppendLine(string.Format("TiToModi: {0}", TiToModi));
            builder.AppendLine(string.Format("TimeTi: {0}", TimeTi));
            builder.AppendLine(string.Format("TimeTo: {0}", TimeTo));
            // DelayTime is a constant 0 here; no property holds it, and ExtractBinaryStream does
            // not read it.
            builder.AppendLine(string.Format("DelayTime: {0}", 0));
            builder.AppendLine(string.Format("ObPriority: {0}", ObPriority));
            builder.AppendLine(string.Format("IoSystemNumber: {0}", IoSystemNumber));
            builder.AppendLine(string.Format("TpaNumber: {0}", TpaNumber));
            return builder.ToString();
        }
    }
}
