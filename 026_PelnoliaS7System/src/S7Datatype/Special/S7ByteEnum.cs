/*
 * Treats a one-byte S7 value as a bit field from bitPos to endBit. A parsed number is written into
 * those bits, and the bits are read back as an invariant-culture decimal string.
 */
using System.Globalization;


using Pelnolia.S7System.S7Datatype.Base;


using Pelnolia.VPSystem.VPFunctions;


namespace Pelnolia.S7System.S7Datatype.Special
{
	internal class S7ByteEnum : Pelnolia.S7System.S7Datatype.Base.S7OneByte
	{
		internal S7ByteEnum(string tag)
			: base (tag)
		{
		}

		#region S7OneByte OVERRIDES

		public override byte RawToByte(string value, byte bitPos, byte endBit, byte originalValue)
		{
			// The field width is endBit - bitPos + 1; for example, bitPos 2 and endBit 5 give 4
			// bits.
			return BitHelper.SetBits((byte)RawToDouble(value), bitPos, (byte)(endBit - bitPos + 1), originalValue);
		}
		public override string ByteToValueString(byte[] arr, byte bitPos, byte endBit)
		{
			// Only arr[0] is read.
			return ((byte)BitHelper.GetBits(arr[0], bitPos, endBit - bitPos + 1)).ToString(CultureInfo.InvariantCulture);
		}

		#endregion // S7OneByte OVERRIDES
	}
}
