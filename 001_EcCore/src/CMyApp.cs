namespace EcCore
{
	/// <summary>
	/// Process data helpers of the application.
	/// </summary>
	internal static class CMyApp
	{
		/// <summary>
		/// Copies bitLength bits from processImage, starting at bit bitOffset, into a new array
		/// whose first bit is bit 0 of byte 0. Bits are counted from the lowest bit of each byte,
		/// as in the process image; bits beyond the image read as zero.
		/// </summary>
		public static void GetPdBits(byte[] processImage, uint bitOffset, uint bitLength, out byte[] data)
		{
			data = new byte[(bitLength + 7) / 8];
			for (uint i = 0; i < bitLength; i++)
			{
				uint src = bitOffset + i;
				if (src / 8 < processImage.Length && (processImage[src / 8] & (1 << (int)(src % 8))) != 0)
					data[i / 8] |= (byte)(1 << (int)(i % 8));
			}
		}
	}
}
