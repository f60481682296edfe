/*
 * Operand areas with fixed codes, most of them counting up from 0x100.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Enumeration of all operants.
    /// </summary>
    public enum EVPOperants
    {
        Output = 0x100,
        /// <summary>
        /// Implicitly 0x101, one above Output.
        /// </summary>
        Input,
        DataBrick = 0xA, //10
        Memory = 0x102,
        /// <summary>
        /// Counter to ProcessInput count on from Memory, as 0x103 to 0x106.
        /// </summary>
        Counter,
        Timer,
        ProcessOutput,
        ProcessInput
    }
}
