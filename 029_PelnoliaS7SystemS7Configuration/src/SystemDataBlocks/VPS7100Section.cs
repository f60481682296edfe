/*
 * Holds one slot's section: the slot, the byte offset of its parameters and the raw parameter
 * bytes, and renders them as a single text line.
 */
using System;


using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    internal class VPS7100Section
    {

        #region properties

        public UInt16 Slot { get; set; }

        public UInt16 BytePosOfParameters { get; set; }

        public Byte[] Binary { get; set; }

        #endregion

        public string ToExtendedString()
        {
            // The 00 format pads numbers to two digits, so slot 4 shows as "04".
            return string.Format("Slot: {0:00}, Parameter-Offset: {1:00}, Parameter: {2}", 
                                  Slot, BytePosOfParameters, BinaryToString());
        }


        #region private utility methods

        private string BinaryToString()
        {
            string ret = string.Empty;
            // A null Binary gives an empty parameter text instead of throwing.
            if (Binary == null)
            {
                return ret;
            }
            for (int i = 0; i < Binary.Length; i++)
            {
                // Each byte is padded with a space on both sides, so bytes 0x0A and 0xFF give "
                // 0x0A  0xFF " with two spaces between them.
                ret += string.Format(" 0x{0:X2} ", Binary[i]);
            }
            return ret;
        }
        #endregion
    }
}
