/*
 * Converts an SoE IDN data block between a byte buffer and typed properties: a name, a packed
 * 32-bit attribute, a unit, and optional min, max and value payloads. Decoding reads only the
 * elements whose bits are set in the given element flags, in the fixed order name, attribute,
 * unit, min, max, value. Encoding writes the non-null elements in that same order, always includes
 * the attribute, and returns flags that describe what it wrote. The data encoding held in the
 * attribute sets how the min, max and value bytes are sized, so it must be decoded or set before
 * those payloads are handled.
 */
using System;
using System.IO;
using System.Text;

namespace EcEniEngine
{
    // Implements the EtherCAT SoE specification as described in section 4.2.5.

    // Defines the general structure of an IDN data block of an SoE frame.
    internal class EcSoeIdnDataBlock {
        public UInt16 Idn { get; set; }
        public string Name { get; set; }
        public UInt16 AttrConversionFactor { get; set; }
        public EcSoeAttrDataEncoding AttrDataEncoding { get; set; }
        public bool AttrProcedureCommand { get; set; }
        public EcSoeAttrDisplayFormat AttrDisplayFormat { get; set; }
        public byte AttrDecimalPoint { get; set; }
        public EcSoeAttributeMask AttrAccessFlags { get; set; }
        public string Unit { get; set; }
        public byte[] MinRawValue { get; set; }
        public byte[] MaxRawValue { get; set; }
        public byte[] RawValue { get; set; }

        // Decodes the idn data block from a byte sequence.
        public bool DecodeFromRaw(EcSoeElementFlags elementFlags, UInt16 idn, byte[] buf) {
            // Any exception from DecodeInternal ends up as false, but properties it already
            // assigned keep their new values. ReadBytes returns a shorter array instead of
            // throwing when the buffer runs out, so only the fixed-size reads fail on a truncated
            // buffer.
            try {
                using (var reader = new BinaryReader(new MemoryStream(buf))) {
                    return DecodeInternal(reader, idn, elementFlags);
                }
            }
            catch {
                return false;
            }
        }

        // Encodes the idn data block in a byte sequence.
        public bool EncodeToRaw(out EcSoeElementFlags elementFlags, out UInt16 idn, out byte[] buf, UInt16 maxDataLen) {
            // The out parameters are set first because C# requires them to be assigned on every
            // path, including the catch path, so a failed encode yields 0, null and no flags.
            idn = 0;
            buf = null;
            elementFlags = 0;
            try {
                using (var writer = new BinaryWriter(new MemoryStream())) {
                    var ret = EncodeInternal(writer, out elementFlags, maxDataLen);
                    if (ret) {
                        // ToArray returns every byte written so far. Idn and buf are set only on
                        // success.
                        buf = (writer.BaseStream as MemoryStream).ToArray();
                        idn = Idn;
                    }
                    return ret;
                }
            }
            catch {
                return false;
            }
        }

        private string ReadAsciiString(BinaryReader reader, int charCnt) {
            // Uses ASCII, which turns bytes above 0x7F into '?'.
            var buffer = reader.ReadBytes(charCnt);
            var asciiEncoder = new ASCIIEncoding();
            return asciiEncoder.GetString(buffer);
        }

        private string DecodeText(BinaryReader reader, int maxLen) {
            // A text element is a 16-bit actual length, then a 16-bit maximum length, then that
            // many characters, read little-endian by BinaryReader.
            var len = reader.ReadUInt16();
            // Max length attribute.
            reader.ReadUInt16();
            // Returns null after skipping the characters, leaving the reader positioned at the
            // next element.
            if (len > maxLen) {
                reader.ReadBytes(len);
                return null;
            }
            return ReadAsciiString(reader, len);
        }

        private bool EncodeText(BinaryWriter writer, string text, UInt16 maxLen) {
            // Text longer than maxLen fails the whole encode. ASCII gives one byte per character,
            // so Length is also the byte count.
            if (text.Length > maxLen)
                return false;
            writer.Write((UInt16)text.Length);
            // The caller's limit (60 for the name, 12 for the unit) is written as the max field.
            // For example, "Speed" as a name becomes 05 00 3C 00 followed by five bytes.
            writer.Write(maxLen);
            var asciiEncoder = new ASCIIEncoding();
            writer.Write(asciiEncoder.GetBytes(text));
            return true;
        }

        private byte[] ReadRaw(BinaryReader reader, EcSoeAttrDataEncoding dataEncoding) {
            // Fixed encodings have no length prefix, while variable ones use the same
            // length/max-length layout as text. An unrecognised encoding consumes no bytes and
            // returns null, so the property stays null even though its flag was set.
            switch (dataEncoding) {
                case EcSoeAttrDataEncoding.E16BitFix:
                    return reader.ReadBytes(2);
                case EcSoeAttrDataEncoding.E32BitFix:
                    return reader.ReadBytes(4);
                case EcSoeAttrDataEncoding.E64BitFix:
                    return reader.ReadBytes(8);
                case EcSoeAttrDataEncoding.E8BitVar:
                case EcSoeAttrDataEncoding.E16BitVar:
                case EcSoeAttrDataEncoding.E32BitVar:
                case EcSoeAttrDataEncoding.E64BitVar:
                    var len = reader.ReadUInt16();
                    // Max length attribute.
                    reader.ReadUInt16();
                    return reader.ReadBytes(len);
                default:
                    return null;
            }
        }

        private bool WriteRaw(BinaryWriter writer, byte[] buf, UInt16 maxLen, EcSoeAttrDataEncoding dataEncoding) {
            // Fixed encodings need a buffer of exactly the matching size. Any encoding not listed
            // writes nothing and still returns true.
            switch (dataEncoding) {
                case EcSoeAttrDataEncoding.E16BitFix:
                    if (buf.Length != 2)
                        return false;
                    writer.Write(buf, 0, 2);
                    break;
                case EcSoeAttrDataEncoding.E32BitFix:
                    if (buf.Length != 4)
                        return false;
                    writer.Write(buf, 0, 4);
                    break;
                case EcSoeAttrDataEncoding.E64BitFix:
                    if (buf.Length != 8)
                        return false;
                    writer.Write(buf, 0, 8);
                    break;
                case EcSoeAttrDataEncoding.E8BitVar:
                case EcSoeAttrDataEncoding.E16BitVar:
                case EcSoeAttrDataEncoding.E32BitVar:
                case EcSoeAttrDataEncoding.E64BitVar:
                    // For example, a 3-byte buffer with maxLen 8 is written as 03 00 08 00
                    // followed by the 3 bytes.
                    if (buf.Length > maxLen)
                        return false;
                    writer.Write((UInt16)buf.Length);
                    writer.Write(maxLen);
                    writer.Write(buf);
                    break;
            }
            return true;
        }

        private bool EncodeInternal(BinaryWriter writer, out EcSoeElementFlags elementFlags, UInt16 maxDataLen) {
            elementFlags = 0;
            // Name
            if (Name != null) {
                if (!EncodeText(writer, Name, 60))
                    return false;
                elementFlags |= EcSoeElementFlags.EName;
            }
            // Attribute
            UInt32 attribute = 0;
            // Bit layout: bits 0–15 hold the conversion factor, 16–18 the data encoding, 19 the
            // procedure command, 20–22 the display format, 24–27 the decimal point, and 28–30 the
            // access flags. The masks drop out-of-range values; for example, a decimal point of
            // 0x11 keeps only 1.
            attribute |= AttrConversionFactor & 0xFFFFu;
            attribute |= ((UInt32)AttrDataEncoding << 16) & 0x0007_0000;
            attribute |= AttrProcedureCommand ? (UInt32)1 << 19 : 0;
            attribute |= ((UInt32)AttrDisplayFormat << 20) & 0x0070_0000;
            attribute |= ((UInt32)AttrDecimalPoint << 24) & 0x0F00_0000;
            attribute |= (UInt32)AttrAccessFlags & 0x7000_0000;
            writer.Write(attribute);
            elementFlags |= EcSoeElementFlags.EAttribute;
            // Unit
            if (Unit != null) {
                if (!EncodeText(writer, Unit, 12))
                    return false;
                elementFlags |= EcSoeElementFlags.EUnit;
            }
            // Min Value
            if (MinRawValue != null) {
                if (!WriteRaw(writer, MinRawValue, maxDataLen, AttrDataEncoding))
                    return false;
                elementFlags |= EcSoeElementFlags.EMin;
            }
            // Max Value
            if (MaxRawValue != null) {
                if (!WriteRaw(writer, MaxRawValue, maxDataLen, AttrDataEncoding))
                    return false;
                elementFlags |= EcSoeElementFlags.EMax;
            }
            // Default Value
            if (RawValue != null) {
                if (!WriteRaw(writer, RawValue, maxDataLen, AttrDataEncoding))
                    return false;
                elementFlags |= EcSoeElementFlags.EValue;
            }
            return true;
        }

        private bool DecodeInternal(BinaryReader reader, UInt16 idn, EcSoeElementFlags elementFlags) {
            // Idn is taken from the caller whatever the flags say.
            Idn = idn;
            // Element flags only indicate existing elements!
            // Name
            if ((elementFlags & EcSoeElementFlags.EName) != 0)
                Name = DecodeText(reader, 60);
            // Attribute
            if ((elementFlags & EcSoeElementFlags.EAttribute) != 0) {
                // Reading the attribute as the mask enum lets the procedure-command and access
                // bits be tested by name. The other fields use the same masks and shifts as
                // EncodeInternal, so values survive a round trip. If the attribute flag is absent,
                // AttrDataEncoding keeps its earlier value, which is 0 on a new instance, and that
                // value still sizes the payload reads below.
                var attribute = (EcSoeAttributeMask)reader.ReadUInt32();
                AttrConversionFactor = (UInt16)((uint)attribute & 0xFFFF);
                AttrDataEncoding = (EcSoeAttrDataEncoding)(((uint)attribute & 0x0007_0000) >> 16);
                AttrProcedureCommand = (attribute & EcSoeAttributeMask.EProcedureCommand) != 0;
                AttrDisplayFormat = (EcSoeAttrDisplayFormat)(((uint)attribute & 0x0070_0000) >> 20);
                AttrDecimalPoint = (byte)(((uint)attribute & 0x0F00_0000) >> 24);
                // Only the three write-protect bits are kept; other bits in 28–31 are dropped.
                AttrAccessFlags = attribute & (EcSoeAttributeMask.EWriteProtectCp2 | EcSoeAttributeMask.EWriteProtectCp3
                    | EcSoeAttributeMask.EWriteProtectCp4);
            }
            // Unit
            if ((elementFlags & EcSoeElementFlags.EUnit) != 0)
                Unit = DecodeText(reader, 12);
            // Min, Max and Raw Values
            if ((elementFlags & EcSoeElementFlags.EMin) != 0)
                MinRawValue = ReadRaw(reader, AttrDataEncoding);
            // The order of min, max and value must match EncodeInternal, because the reader moves
            // forward through the stream in sequence.
            if ((elementFlags & EcSoeElementFlags.EMax) != 0)
                MaxRawValue = ReadRaw(reader, AttrDataEncoding);
            if ((elementFlags & EcSoeElementFlags.EValue) != 0)
                RawValue = ReadRaw(reader, AttrDataEncoding);
            // The result is always true; failures show up only as exceptions, which DecodeFromRaw
            // catches.
            return true;
        }
    }
}
