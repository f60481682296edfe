/*
 * Builds and reads a growable byte buffer: every append passes the current Bytes and the new bytes
 * to GeneralFunctions.AddByteArray, which returns a newly allocated concatenation, while the
 * Insert methods overwrite bytes already in place and the Read methods copy slices out. Multi-byte
 * values are split through ByteHelper.Instance by writing Integer0 and then reading its Byte
 * fields, so each write must come before its reads. The plain and Rev variants emit the same bytes
 * in opposite order.
 */
using System;

namespace Pelnolia.VPSystem.VPFunctions
{
	public class VPBinary
	{
		/// <summary>
		/// Starts as null and the first append replaces it; appending zero bytes to null yields an
		/// empty array, so Length stays 0 but Bytes is no longer null.
		/// </summary>
		public byte[] Bytes { get; set; }

		public int Length
		{
			get
			{
				if (Bytes == null)
					return 0;
				return Bytes.Length;
			}
		}

		public void AppendZeroBytes(int count)
		{
			Bytes = GeneralFunctions.AddByteArray(Bytes, new byte[count]);
		}

		public void AppendByte(byte b)
		{
			Bytes = GeneralFunctions.AddByteArray(Bytes, new byte[]{b});
		}

	    public void InsertByte(int position, byte b)
	    {
	        // A position past the end is ignored without error: with 3 bytes, position 3 fails the
	        // check (3 < 4) and nothing is written.
	        if (Bytes.Length < position + 1)
	            return;
            Bytes[position] = b;
	    }

		public void AppendTwoBytes(ushort value)
		{
            byte[] helper = new byte[2];               
		    ByteHelper.Instance.Integer0 = value;
            helper[0] = ByteHelper.Instance.Byte1;
            helper[1] = ByteHelper.Instance.Byte0;
            Bytes = GeneralFunctions.AddByteArray(Bytes, helper);
		}

        public void AppendTwoBytesRev(ushort value)
        {
            byte[] helper = new byte[2];
            ByteHelper.Instance.Integer0 = value;
            helper[0] = ByteHelper.Instance.Byte0;
            helper[1] = ByteHelper.Instance.Byte1;
            Bytes = GeneralFunctions.AddByteArray(Bytes, helper);
        }

        public void InsertTwoBytes(int position, int value)
        {
            // Both target bytes must already exist: with 4 bytes, position 2 passes (4 < 4 is
            // false), while position 3 returns without writing.
            if (Bytes.Length < position + 2)
                return;
            ByteHelper.Instance.Integer0 = value;
            Bytes[position] = ByteHelper.Instance.Byte1;
            Bytes[position+1] = ByteHelper.Instance.Byte0;
        }

        public void InsertTwoBytesRev(int position, int value)
        {
            if (Bytes.Length < position + 2)
                return;
            ByteHelper.Instance.Integer0 = value;
            Bytes[position] = ByteHelper.Instance.Byte0;
            Bytes[position + 1] = ByteHelper.Instance.Byte1;
        }

		public void AppendFourBytes(int value)
		{
            byte[] helper = new byte[4];
            ByteHelper.Instance.Integer0 = value;
            helper[0] = ByteHelper.Instance.Byte3;
            helper[1] = ByteHelper.Instance.Byte2;
            helper[2] = ByteHelper.Instance.Byte1;
            helper[3] = ByteHelper.Instance.Byte0;
            Bytes = GeneralFunctions.AddByteArray(Bytes, helper);
		}

        public void AppendFourBytesRev(int value)
        {
            byte[] helper = new byte[4];
            ByteHelper.Instance.Integer0 = value;
            helper[0] = ByteHelper.Instance.Byte0;
            helper[1] = ByteHelper.Instance.Byte1;
            helper[2] = ByteHelper.Instance.Byte2;
            helper[3] = ByteHelper.Instance.Byte3;
            Bytes = GeneralFunctions.AddByteArray(Bytes, helper);
        }

		/// <summary>
		/// Each call reallocates and copies the whole buffer, so appending n bytes one call at a
		/// time copies the growing array n times.
		/// </summary>
		public void AppendBytes(params byte[] bytes)
		{
			Bytes = GeneralFunctions.AddByteArray(Bytes, bytes);
		}

        public void AppendBytes(int count, byte value)
        {
            var helper = new byte[count];
            for (int i = 0; i < helper.Length; i++)
            {
                helper[i] = value;
            }
            Bytes = GeneralFunctions.AddByteArray(Bytes, helper);
        }

        public void InsertBytes(int position, byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                // The first byte is written at position; there is no bounds check.
                Bytes[position++] = b;
            }
        }
       

        /// <summary>
        /// Copies the bytes at offset, reverses them and decodes them with BitConverter, which uses
        /// machine byte order; on a little-endian machine {0x12, 0x34} becomes 0x1234, so the
        /// buffer is read most-significant byte first.
        /// </summary>
        public short ReadInt16(int offset)
        {
            return BitConverter.ToInt16(GetReversedBytesFromArray(2, offset), 0);
        }

        public int ReadInt32(int offset)
        {
            return BitConverter.ToInt32(GetReversedBytesFromArray(4, offset), 0);
        }

        public UInt16 ReadUInt16(int offset)
        {
            return BitConverter.ToUInt16(GetReversedBytesFromArray(2, offset), 0);
        }

        public UInt32 ReadUInt32(int offset)
        {
            return BitConverter.ToUInt32(GetReversedBytesFromArray(4, offset), 0);
        }

        public byte ReadByte(int offset)
        {
            return Bytes[offset];
        }

        public sbyte ReadSByte(int offset)
        {
            // The explicit cast keeps the bit pattern, so a stored 0xFF reads as -1.
            return (sbyte)Bytes[offset];
        }

        public Byte[] GetPartialBlock(int startOffset, int length)
		{
            var helperArray = new byte[length];
            Array.Copy(Bytes, startOffset, helperArray, 0, length);
            return helperArray;
		}

        private byte[] GetReversedBytesFromArray(int count, int offset)
        {
            var helperArray = new byte[count];
            Array.Copy(Bytes, offset, helperArray, 0, count);
            Array.Reverse(helperArray);
            return helperArray;
        }
	}
}
