/*
 * Converts arrays of block descriptors to and from two other forms: interleaved ushort pairs of
 * type and number, and block-name strings.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.S7System.CompilerManagement.Arguments;

namespace Pelnolia.S7System.CompilerManagement.Factory
{
    public static class VPBlockTypeHelper
    {
        /// <summary>
        /// Convert wrapper block type array to a ushort array. First the block type 
        /// is stored then the block number.
        /// </summary>
        public static ushort[] ToBlockArrayUInt16(VPS7ImportBlockInfo[] array)
        {
            // Each block takes two slots, so three blocks give six entries laid out as type0, nr0,
            // type1, nr1, type2, nr2.
            var result = new ushort[array.Length * 2];

            for (int i = 0; i < array.Length; i++)
            {
                result[i * 2] = (ushort) array[i].Typ;
                result[i * 2 + 1] = (ushort) array[i].Nr;
            }

            return result;
        }

        public static VPS7ImportBlockInfo[] ToBlockArrayBlockTypNr(ushort[] array)
        {
            // Integer division drops a trailing unpaired value, so an input of length 5 yields two
            // descriptors and ignores the last entry.
            var result = new VPS7ImportBlockInfo[array.Length / 2];
            for (int i = 0; i < array.Length / 2; i++)
            {
                // The type slot is narrowed to a byte before the enum cast, so only its low eight
                // bits reach the descriptor.
                result[i] = new VPS7ImportBlockInfo {Typ = (EVPBlockTypes) (byte) array[i*2], Nr = array[i*2 + 1]};
            }

            return result;
        }

        public static VPS7ImportBlockInfo[] ToBlockArrayBlockTypNr(string[] array)
        {
            var result = new VPS7ImportBlockInfo[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // Each entry is parsed by the descriptor's string constructor; the result has one
                // descriptor per input string.
                result[i] = new VPS7ImportBlockInfo(array[i]);
            }

            return result;
        }

        public static string[] ToBlockArrayString(VPS7ImportBlockInfo[] array)
        {
            var result = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                result[i] = array[i].BlockName;
            }

            return result;
        }
    }
}
