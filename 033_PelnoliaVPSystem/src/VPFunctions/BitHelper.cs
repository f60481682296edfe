using System;

namespace Pelnolia.VPSystem.VPFunctions
{
	/// <summary>
	/// Hilfsklasse zum schnellen Rechnen mit Bits
	/// </summary>
	public sealed class BitHelper
	{
		/// <summary>
		/// Lese ein bestimmtes Bit in der Position pos
		/// </summary>
		/// <param name="b"></param>
		/// <param name="pos"></param>
		/// <returns></returns>
		public static bool GetBit(byte b, int pos)
		{
			// Pos is expected in 0..7; the mask is cast to byte, so higher positions test nothing
			// and yield false.
			return (b & (byte)(1 << pos)) != 0;
		}

		/// <summary>
		/// Lese mehrere Bits aus
		/// </summary>
		/// <param name="b"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public static int GetBits(byte b, int offset, int count)
		{
			// Shifts first, then masks, e.g. b = 0xB4, offset 2, count 3 gives 0x2D & 0x07 = 5.
			return b >> offset & ((1 << count) - 1);
		}

		public static bool GetBit(ushort word, int pos)
		{
			return ((word & (1 << pos)) > 0);
		}

		/// <summary>
		/// Wert setzen
		/// </summary>
		/// <param name="b"></param>
		/// <param name="pos"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static byte SetBit(byte b, byte pos, bool value)
		{
			if (value)
			{
				// Pos above 7 sets a bit outside the byte, which the cast drops, leaving b
				// unchanged.
				return (byte)(b | (1 << pos));
			}
			return (byte)(b & ~(1 << pos));
		}

		/// <summary>
		/// Setze mehrere Bits nebeneinander
		/// </summary>
		/// <param name="newValue">Wert an sich, welche die zu setzenden Bits sind</param>
		/// <param name="offset">Position, an der das Bit gesetzt werden soll</param>
		/// <param name="count">Anzahl an Bits, die gesetzt werden sollen</param>
		/// <param name="sourceValue">Byte, in das die Bits gesetzt werden sollen</param>
		/// <returns>das Byte mit den gesetzten Bits</returns>
		public static byte SetBits(byte newValue, byte offset, byte count, byte sourceValue)
		{
			// Bit index of newValue runs from 0 while the target position runs from offset, so
			// newValue's low bits land at offset upward.
			int index = 0;
			for (int i = offset; i < offset+count; i++)
			{
				bool bit = ByteHelper.GetBit(newValue, index);
				sourceValue = ByteHelper.SetBit(sourceValue, (byte) i, bit);
				index++;
			}
			return sourceValue;
		}
	}
}
