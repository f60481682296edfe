using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPFunctions
{
	public static class GeneralFunctions
	{
		/// <summary>
		/// Fügt alle übergebenen Byte-Arrays hintereinander zu einem zusammen
		/// </summary>
		/// <param name="arrays">Alle zusammenzufügenden Arrays</param>
		/// <returns>Das zusammengefügte Array</returns>
		public static byte[] AddByteArray(params byte[][] arrays)
		{
			// Null entries inside arrays are skipped both when sizing and when copying.
			if (arrays == null)
				return null;

			long totalCount = 0;
			for (int i = 0; i < arrays.GetLength(0); i++)
			{
				if(arrays[i] != null)
					totalCount += arrays[i].Length;
			}

			// With no non-null entries this yields an empty array rather than null.
			byte[] resultarray = new byte[totalCount];

			totalCount = 0;
			for (int i = 0; i < arrays.GetLength(0); i++)
			{
				if (arrays[i] != null)
				{
					Array.Copy(arrays[i], 0, resultarray, totalCount, arrays[i].Length);
					totalCount += arrays[i].Length;
				}
			}
			return resultarray;
		}

		/// <summary>
		/// Vergleicht zwei Byte-Arrays auf Gleichheit
		/// </summary>
		/// <param name="array1">Byte-Array 1</param>
		/// <param name="array2">Byte-Array 2</param>
		/// <returns>-1, wenn nicht gleich</returns>
		public static int CompareByteArrays(byte[] array1, byte[] array2)
		{
			// Returns 0 for equal and -1 otherwise; two null arrays also give -1.
			return CompareByteArraysWithExceptions(array1, array2, new List<int>());
		}

		/// <summary>
		/// Vergleicht zwei Byte-Arrays auf Gleichheit
		/// </summary>
		/// <param name="array1">Byte-Array 1</param>
		/// <param name="array2">Byte-Array 2</param>
		/// <param name="exceptionIndexes">Indexe, von denen nicht verglichen werden soll</param>
		/// <returns>-1, wenn nicht gleich</returns>
		public static int CompareByteArraysWithExceptions(byte[] array1, byte[] array2, List<int> exceptionIndexes)
		{
			if (array1 == null || array2 == null)
				return -1;

			if (array1.Length != array2.Length)
				return -1;

			for (int i = 0; i < array1.GetLength(0); i++)
			{
				// List.Contains is linear, so a long exception list slows each index check.
				if (!exceptionIndexes.Contains(i) && array1[i] != array2[i])
					return -1;
			}
			return 0;
		}

		/// <summary>
		/// Test zwei Char-Array auf Gleichheit
		/// </summary>
		/// <param name="array1"></param>
		/// <param name="array2"></param>
		/// <returns></returns>
		public static int CompareCharArrays(char[] array1, char[] array2)
		{
			// Unlike the byte comparison, null input throws here instead of returning -1.
			if (array1 == null)
				throw new ArgumentNullException("array1");
			if (array2 == null)
				throw new ArgumentNullException("array2");

			if (array1.Length != array2.Length)
				return -1;

			for (int i = 0; i < array1.GetLength(0); i++)
			{
				if (array1[i] != array2[i])
					return -1;
			}
			return 0;
		}

		/// <summary>
		/// Splittet einen String an dem eingegebenen Char und wandelt alle Stringpartikel in Byte-Werte um
		/// </summary>
		/// <param name="text"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static byte[] SplitStringToByteArray(string text, char c)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			int anzahl = text.Count(item => (item == c));
			// The count limit equals separators plus one, so every separator splits; e.g.
			// "10.20.x" gives three parts.
			string[] strings = text.Split(new char[] {c}, anzahl + 1);
			byte[] bytes = new byte[strings.Count()];
			for (int i = 0; i < strings.Count(); i++)
			{
				byte value;
				// A part that is not a number from 0 to 255 leaves a zero at its place rather than
				// failing.
				if (byte.TryParse(strings[i], out value))
				{
					bytes[i] = value;
				}
			}
			return bytes;
		}


		/// <summary>
		/// Gibt byte im Binärblock aus
		/// </summary>
		/// <param name="zahl"></param>
		/// <returns></returns>
		public static string GetBinaryOfByte(byte zahl)
		{
			var output = new System.Text.StringBuilder(9);
			output.Insert(0, "00000000");
			for (int index = 7; index >= 0; index--)
			{
				// The most significant bit is written first, e.g. 5 gives "00000101".
				if ((zahl & (1 << (7 - index))) > 0)
				{
					output[index] = '1';
				}

			}
			return output.ToString();
		}

		/// <summary>
		/// Gibt Int16 im Binärblock aus
		/// </summary>
		/// <param name="zahl"></param>
		/// <returns></returns>
		public static string GetBinaryOfUInt16(ushort zahl)
		{
			var output = new System.Text.StringBuilder(17);
			output.Insert(0, "0000000000000000");
			for (int index = 15; index >= 0; index--)
			{
				if ((zahl & (1 << (15 - index))) > 0)
				{
					output[index] = '1';
				}

			}
			// The blank after the first eight characters groups the output as high byte then low
			// byte.
			output.Insert(8, " ");
			return output.ToString();
		}

		/// <summary>
		/// Gibt Int32 im Binärblock aus
		/// </summary>
		/// <param name="zahl"></param>
		/// <returns></returns>
		public static string GetBinaryOfUInt32(uint zahl)
		{
			var output = new System.Text.StringBuilder(35);
			output.Insert(0, "00000000000000000000000000000000");
			for (int index = 31; index >= 0; index--)
			{
				if ((zahl & (1 << (31 - index))) > 0)
				{
					output[index] = '1';
				}

			}
			// Each inserted blank shifts later positions by one, hence the offsets 17 and 26 for
			// the following groups.
			output.Insert(8, " ");
			output.Insert(8+8+1, " ");
			output.Insert(8+8+8+2, " ");
			return output.ToString();
		}
    }
}
