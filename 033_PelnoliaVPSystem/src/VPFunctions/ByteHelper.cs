using System;
using System.Runtime.InteropServices;

namespace Pelnolia.VPSystem.VPFunctions
{
	/// <summary>
	/// Overlays bytes, words and integers like a union: a value written to one field is read back
	/// byte by byte from the others (Byte0 is the least significant byte). The Make methods without
	/// Rev take the least significant byte first, those with Rev the most significant byte first,
	/// as the S7 streams hold them.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public sealed class ByteHelper
	{
		/// <summary>
		/// Shared instance; writing and reading it is not safe from several threads at once.
		/// </summary>
		public static readonly ByteHelper Instance = new ByteHelper();

		[FieldOffset(0)] public byte Byte0;
		[FieldOffset(1)] public byte Byte1;
		[FieldOffset(2)] public byte Byte2;
		[FieldOffset(3)] public byte Byte3;
		[FieldOffset(4)] public byte Byte4;
		[FieldOffset(5)] public byte Byte5;
		[FieldOffset(6)] public byte Byte6;
		[FieldOffset(7)] public byte Byte7;
		[FieldOffset(0)] public short Short0;
		[FieldOffset(0)] public ushort UShort0;
		[FieldOffset(0)] public int Integer0;
		[FieldOffset(0)] public uint UInteger0;
		[FieldOffset(0)] public long Long0;
		[FieldOffset(0)] public ulong ULong0;

		public static bool GetBit(long value, int pos)
		{
			return (value & (1L << pos)) != 0;
		}

		public static byte SetBit(byte value, int pos, bool bit)
		{
			return BitHelper.SetBit(value, (byte)pos, bit);
		}

		/// <summary>
		/// Copies count bytes from offset on into a new array.
		/// </summary>
		public static byte[] GetBytes(byte[] source, int offset, int count)
		{
			var result = new byte[count];
			Array.Copy(source, offset, result, 0, count);
			return result;
		}

		public short MakeShort(byte low, byte high)
		{
			return (short)(low | high << 8);
		}

		public ushort MakeUShort(byte low, byte high)
		{
			return (ushort)(low | high << 8);
		}

		public int MakeInt32(byte b0, byte b1, byte b2, byte b3)
		{
			return b0 | b1 << 8 | b2 << 16 | b3 << 24;
		}

		public uint MakeUInt32(byte b0, byte b1, byte b2, byte b3)
		{
			return (uint)MakeInt32(b0, b1, b2, b3);
		}

		public short MakeShortRev(byte high, byte low)
		{
			return MakeShort(low, high);
		}

		public ushort MakeUShortRev(byte high, byte low)
		{
			return MakeUShort(low, high);
		}

		public int MakeInt32Rev(byte b3, byte b2, byte b1, byte b0)
		{
			return MakeInt32(b0, b1, b2, b3);
		}

		public uint MakeUInt32Rev(byte b3, byte b2, byte b1, byte b0)
		{
			return MakeUInt32(b0, b1, b2, b3);
		}

		public byte LoByte(long value)
		{
			return (byte)value;
		}

		public byte HiByte(long value)
		{
			return (byte)(value >> 8);
		}

		public ushort LoWord(long value)
		{
			return (ushort)value;
		}

		public ushort HiWord(long value)
		{
			return (ushort)(value >> 16);
		}

		public int LoInt32(long value)
		{
			return (int)value;
		}

		public int HiInt32(long value)
		{
			return (int)(value >> 32);
		}
	}
}
