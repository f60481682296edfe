/*
 * Base class for sub-blocks of a system data block. Binary holds the bytes built or read, and
 * Length reports 0 until Binary is set. CalcFillBytes computes alignment padding with
 * Math.IEEERemainder.
 */
using System;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration
{
    public class VPS7SystemDataSubBlock : IVPSDBSubBlock
    {
        public VPBinary Binary { get; set; }
        public IVPS7SystemDataBlock Owner { get; set; }

        public int Length
        {
            get { return Binary == null ? 0 : Binary.Length; }
        }

        public uint StartPositionParser { get; set; }

        public virtual byte[] CreateBinary()
        {
            Binary = new VPBinary();
            Binary.AppendTwoBytes(0);
            return Binary.Bytes;
        }
        public virtual byte[] CreateBinaryDefault()
        {
            Binary = new VPBinary();
            return Binary.Bytes;
        }

        /// <summary>
        /// IEEERemainder rounds the quotient to the nearest integer, ties to even, so the absolute
        /// value is the distance to the nearest multiple of alignment: with alignment 4, 5 gives 1,
        /// 7 gives 1 and 6 gives 2. With withTest and an exact multiple, an odd quotient adds one
        /// alignment: 12 gives 4 because 12 / 4 = 3 is odd, while 8 gives 0.
        /// </summary>
        public static UInt16 CalcFillBytes(int tmpLength, int alignment = 4, bool withTest = false)
        {
            var remainder = Math.IEEERemainder(tmpLength, alignment);
            if (remainder < 0) remainder *= -1;
            if (withTest && ((UInt16) remainder) == 0)
            {
                try
                {
                    var evenRemainder = Math.IEEERemainder(tmpLength / alignment, 2);
                    if (evenRemainder < 0) evenRemainder *= -1;
                    if (((UInt16) evenRemainder) != 0)
                    {
                        var fillbytes = (int) (evenRemainder* alignment);
                        evenRemainder = Math.IEEERemainder((tmpLength + fillbytes) / alignment, 2);
                        if (((UInt16) evenRemainder) == 0)
                        {
                            return (UInt16) fillbytes;
                        }
                    }

                }
                catch
                {}

            }
            return ((UInt16) remainder);

        }
    }
}
