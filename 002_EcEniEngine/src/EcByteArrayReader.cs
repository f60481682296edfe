using System;
using System.Text;

namespace EcEniEngine
{
    /// <summary>
    /// Reads little-endian values one after the other from a byte array (mailbox data), and
    /// offers bit helpers for flag words.
    /// </summary>
    public class EcByteArrayReader
    {
        readonly byte[] _data;
        int _pos;

        public EcByteArrayReader(byte[] data)
        {
            _data = data ?? new byte[0];
        }

        public byte ReadByte() { return _data[_pos++]; }
        public sbyte ReadSbyte() { return unchecked((sbyte)ReadByte()); }
        public bool ReadBool() { return ReadByte() != 0; }
        public ushort ReadUshort() { var v = BitConverter.ToUInt16(_data, _pos); _pos += 2; return v; }
        public short ReadShort() { var v = BitConverter.ToInt16(_data, _pos); _pos += 2; return v; }
        public uint ReadUint() { var v = BitConverter.ToUInt32(_data, _pos); _pos += 4; return v; }
        public int ReadInt() { var v = BitConverter.ToInt32(_data, _pos); _pos += 4; return v; }
        public ulong ReadUint64() { var v = BitConverter.ToUInt64(_data, _pos); _pos += 8; return v; }

        public byte[] ReadByteArray(int length)
        {
            var result = new byte[length];
            Array.Copy(_data, _pos, result, 0, length);
            _pos += length;
            return result;
        }

        /// <summary>
        /// First two bytes as little-endian word.
        /// </summary>
        public static ushort ReadUshort(byte[] data)
        {
            return BitConverter.ToUInt16(data, 0);
        }

        /// <summary>
        /// Bits firstBit to lastBit (both included), shifted down.
        /// </summary>
        public static uint ReadBits(uint value, int firstBit, int lastBit)
        {
            var width = lastBit - firstBit + 1;
            var mask = width >= 32 ? uint.MaxValue : (1u << width) - 1;
            return (value >> firstBit) & mask;
        }

        public static bool GetBits(long value, int bit)
        {
            return (value & (1L << bit)) != 0;
        }

        public static byte SetBits(byte value, int bit, bool set)
        {
            return (byte)SetBits((int)value, bit, set);
        }

        public static int SetBits(int value, int bit, bool set)
        {
            return set ? value | (1 << bit) : value & ~(1 << bit);
        }

        /// <summary>
        /// Copy of the little-endian data with one bit changed.
        /// </summary>
        public static byte[] WriteBit(byte[] data, int bit, bool set)
        {
            var result = (byte[])data.Clone();
            result[bit / 8] = SetBits(result[bit / 8], bit % 8, set);
            return result;
        }

        /// <summary>
        /// Packs the bits, the first one into bit 0.
        /// </summary>
        public static uint WriteBits(bool[] bits)
        {
            uint value = 0;
            for (var i = 0; i < bits.Length && i < 32; i++)
                if (bits[i])
                    value |= 1u << i;
            return value;
        }
    }
}
