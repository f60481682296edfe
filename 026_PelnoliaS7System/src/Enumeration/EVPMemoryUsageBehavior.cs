using System;

namespace Pelnolia.S7System.Enumeration
{
    /// <summary>
    /// Enum used in Pelnolia.S7System to define the memory-usage behaviour for online variable values
    /// </summary>
    [Flags]
    public enum EVPMemoryUsageBehavior : byte
    {
        /// <summary>
        /// Standard is zero, so a test with HasFlag(Standard) is always true.
        /// </summary>
        Standard = 0,
        UseLoadMemory = 1,
        UseMainMemory = 2,
    }
}
