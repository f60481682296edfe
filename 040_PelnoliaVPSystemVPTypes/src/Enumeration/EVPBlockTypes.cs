/*
 * Byte codes for block kinds; the first group uses fixed codes 8 to 15, 170 and 254.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPBlockTypes : Byte
    {
        UnKnown = 0,

        OB = 8,
        FB = 14,
        FC = 12,
        DB = 10,
        SDB = 11,
        SFC = 13,
        SFB = 15,
        UDT = 170,
        DI = 254,

        // Block kinds that the S7 block type codes above do not distinguish.
        NDB = 16,
        /// <summary>
        /// The added codes, from NDB at 16 up to 28, are clear of every code in the first group, so
        /// no two members share a value.
        /// </summary>
        DB_UDT = 17,
        DB_PLC_TAG = 18,
        STARTUP = 19,
        SDBSeg = 20,
        SFBSeg = 21,
        VPSystem13_SFB_DB1 = 22,
        FunctionBlockGlobal = 23,
        FunctionBlockLocal = 24,
        FunctionLocal = 25,
        OrganizationBlockGlobal = 26,
        ProgramBlockGlobal = 27,
        SourceBlockGlobal = 28
    }
}
