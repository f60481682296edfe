using System;
using System.Linq;
using System.Text;

namespace EcEniEngine
{
    /// <summary>
    /// Value of a CoE object dictionary entry: its type and its raw little-endian data, with typed access.
    /// </summary>
    public class EcEniCoeOdValue
    {
        public EcEniCoeOdDataType Type { get; set; }

        public byte[] RawValue { get; set; }

        byte[] Data(int size)
        {
            // At least 8 bytes so the 64 bit reads always fit; missing bytes read as 0, and extra
            // bytes are cut off.
            var data = new byte[Math.Max(size, 8)];
            if (RawValue != null)
                Array.Copy(RawValue, data, Math.Min(RawValue.Length, data.Length));
            return data;
        }

        ulong GetUint(int size)
        {
            var value = BitConverter.ToUInt64(Data(size), 0);
            // Masked to the size, e.g. size 3 of 01 02 03 04 gives 0x030201; size 8 needs no mask,
            // since a shift by 64 wraps in C#.
            return size >= 8 ? value : value & ((1UL << (8 * size)) - 1);
        }

        long GetInt(int size)
        {
            var value = GetUint(size);
            var shift = 64 - 8 * size;
            // Sign extension, e.g. size 1 and 0xFF shift up by 56 and back to -1.
            return ((long)(value << shift)) >> shift;
        }

        /// <summary>
        /// Stores the value as little-endian data of the size (1 to 8 bytes).
        /// </summary>
        public bool SetUint(ulong value, int size)
        {
            // Out of range returns false and leaves RawValue unchanged, e.g. size 1 takes 0 to
            // 255.
            if (size < 1 || size > 8 || (size < 8 && value >= 1UL << (8 * size)))
                return false;
            // Take(size) keeps the low-order bytes only while BitConverter.IsLittleEndian holds.
            RawValue = BitConverter.GetBytes(value).Take(size).ToArray();
            return true;
        }

        public bool SetInt(long value, int size)
        {
            if (size < 1 || size > 8)
                return false;
            if (size < 8)
            {
                // e.g. size 2 gives a limit of 32768, so -32768 to 32767.
                var limit = 1L << (8 * size - 1);
                if (value < -limit || value >= limit)
                    return false;
            }
            RawValue = BitConverter.GetBytes(value).Take(size).ToArray();
            return true;
        }

        public bool BooleanValue
        {
            // Only bit 0 of the first byte counts; null or empty data reads false.
            get { return RawValue != null && RawValue.Length > 0 && (RawValue[0] & 1) != 0; }
            set { RawValue = new[] { (byte)(value ? 1 : 0) }; }
        }

        /// <summary>
        /// The setters ignore the result, which cannot be false here, since every value of each
        /// .NET type fits its size.
        /// </summary>
        public sbyte Int8Value { get { return (sbyte)GetInt(1); } set { SetInt(value, 1); } }
        public short Int16Value { get { return (short)GetInt(2); } set { SetInt(value, 2); } }
        public int Int32Value { get { return (int)GetInt(4); } set { SetInt(value, 4); } }
        public long Int64Value { get { return GetInt(8); } set { SetInt(value, 8); } }
        public byte Uint8Value { get { return (byte)GetUint(1); } set { SetUint(value, 1); } }
        public ushort Uint16Value { get { return (ushort)GetUint(2); } set { SetUint(value, 2); } }
        public uint Uint32Value { get { return (uint)GetUint(4); } set { SetUint(value, 4); } }
        public ulong Uint64Value { get { return GetUint(8); } set { SetUint(value, 8); } }

        public float Real32Value
        {
            get { return BitConverter.ToSingle(Data(4), 0); }
            // Always stores 4 bytes; Real64Value stores 8.
            set { RawValue = BitConverter.GetBytes(value); }
        }

        public double Real64Value
        {
            get { return BitConverter.ToDouble(Data(8), 0); }
            set { RawValue = BitConverter.GetBytes(value); }
        }

        public string AsciiStringValue
        {
            get { return RawValue == null ? null : Encoding.ASCII.GetString(RawValue); }
            // Null is stored as an empty array, which then reads back as "".
            set { RawValue = Encoding.ASCII.GetBytes(value ?? ""); }
        }

        public string UnicodeStringValue
        {
            // Encoding.Unicode is UTF-16 little-endian.
            get { return RawValue == null ? null : Encoding.Unicode.GetString(RawValue); }
            set { RawValue = Encoding.Unicode.GetBytes(value ?? ""); }
        }

        /// <summary>
        /// The value as the .NET type of the data type (bool, integers, float, double, string), the
        /// raw data for other types.
        /// </summary>
        public object Value
        {
            get
            {
                switch (Type)
                {
                    case EcEniCoeOdDataType.EBoolean:
                    case EcEniCoeOdDataType.EBit:
                        return BooleanValue;
                    case EcEniCoeOdDataType.EByte:
                    case EcEniCoeOdDataType.EBitArr8:
                    case EcEniCoeOdDataType.EUnsigned8:
                        return Uint8Value;
                    case EcEniCoeOdDataType.EWord:
                    case EcEniCoeOdDataType.EBitArr16:
                    case EcEniCoeOdDataType.EUnsigned16:
                        return Uint16Value;
                    case EcEniCoeOdDataType.EDword:
                    case EcEniCoeOdDataType.EBitArr32:
                    case EcEniCoeOdDataType.EUnsigned32:
                        return Uint32Value;
                    case EcEniCoeOdDataType.EUnsigned24:
                        return (uint)GetUint(3);
                    case EcEniCoeOdDataType.EUnsigned40:
                        return GetUint(5);
                    case EcEniCoeOdDataType.EUnsigned48:
                        return GetUint(6);
                    case EcEniCoeOdDataType.EUnsigned56:
                        return GetUint(7);
                    case EcEniCoeOdDataType.EUnsigned64:
                        return Uint64Value;
                    case EcEniCoeOdDataType.EInteger8:
                        return Int8Value;
                    case EcEniCoeOdDataType.EInteger16:
                        return Int16Value;
                    case EcEniCoeOdDataType.EInteger24:
                        return (int)GetInt(3);
                    case EcEniCoeOdDataType.EInteger32:
                        return Int32Value;
                    case EcEniCoeOdDataType.EInteger40:
                        return GetInt(5);
                    case EcEniCoeOdDataType.EInteger48:
                        return GetInt(6);
                    case EcEniCoeOdDataType.EInteger56:
                        return GetInt(7);
                    case EcEniCoeOdDataType.EInteger64:
                        return Int64Value;
                    case EcEniCoeOdDataType.EReal32:
                        return Real32Value;
                    case EcEniCoeOdDataType.EReal64:
                        return Real64Value;
                    case EcEniCoeOdDataType.EVisibleString:
                        return AsciiStringValue;
                    case EcEniCoeOdDataType.EUnicodeString:
                        return UnicodeStringValue;
                    default:
                        // Relies on BIT1 to BIT8 lying together in the enum between EBit1 and
                        // EBit8; the whole first byte is returned, unmasked.
                        if (Type >= EcEniCoeOdDataType.EBit1 && Type <= EcEniCoeOdDataType.EBit8)
                            return Uint8Value;
                        // Octet strings, arrays and unknown types come back as the raw bytes.
                        return RawValue;
                }
            }
        }

        /// <summary>
        /// The text of Value: a number in decimal, the raw data as its type name.
        /// </summary>
        public override string ToString()
        {
            // A null Value gives "", and a byte array gives its type name.
            return Convert.ToString(Value);
        }
    }
}
