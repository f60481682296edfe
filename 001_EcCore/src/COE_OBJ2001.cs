using System;
using EcMasterDotNet;

namespace EcCore
{
	/// <summary>
	/// Master object 0x2001, the master state summary: one 32-bit word. Bits 4 to 7 hold the
	/// master state as AL state code, bit 8 is set when the slaves are in the requested state,
	/// bit 10 when the bus scan matches the configuration, bit 13 when DC is in sync and bit 16
	/// when the link is up.
	/// </summary>
	internal class COE_OBJ2001
	{
		public DN_EC_T_STATE masterState;
		public bool bSlaveInReqState;
		public bool bBusScanMatch;
		public bool bDCInSync;
		public bool bLinkUp;

		/// <summary>
		/// Number of bytes to upload.
		/// </summary>
		public static uint SizeOf()
		{
			return 4;
		}

		/// <summary>
		/// Decodes the uploaded bytes (little endian); missing bytes read as zero.
		/// </summary>
		public static COE_OBJ2001 Create(byte[] data)
		{
			var raw = new byte[4];
			Array.Copy(data, raw, Math.Min(data.Length, raw.Length));
			var word = BitConverter.ToUInt32(raw, 0);
			return new COE_OBJ2001
			{
				masterState = (DN_EC_T_STATE)((word >> 4) & 0x0F),
				bSlaveInReqState = (word & (1u << 8)) != 0,
				bBusScanMatch = (word & (1u << 10)) != 0,
				bDCInSync = (word & (1u << 13)) != 0,
				bLinkUp = (word & (1u << 16)) != 0
			};
		}
	}
}
