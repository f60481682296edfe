/*
 * Static helpers for VPBlockStatusInfo values: one reads a single bit of StatusWord, the other
 * orders two entries by Line.
 */
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    public class VPBlockStatusInfoHelper
    {
        /// <summary>
        /// The flag's enum value, cast to byte, is used as the bit index into StatusWord.
        /// </summary>
        public static bool GetStatusWordFlag(VPBlockStatusInfo statusinfo, EVPBlockStatusFlags flag)
        {
            return BitHelper.GetBit(statusinfo.StatusWord, (byte)flag);
        }

        /// <summary>
        /// Returns 0, 1 or -1 and matches the Comparison delegate shape, so it can sort status
        /// entries by line.
        /// </summary>
        public static int CompareStatusStructByLineNumber(VPBlockStatusInfo compareA, VPBlockStatusInfo compareB)
        {
            if (compareA.Line == compareB.Line)
            {
                return 0;
            }

            if (compareA.Line > compareB.Line)
            {
                return 1;
            }

            return -1;
        }
    }
}
