using System;

namespace Pelnolia.S7System.Contracts.Enumeration
{
    /// <summary>
    /// Error state flags of a code network.
    /// </summary>
    [Flags]
    public enum EVPErrorFlags
    {
        None = 0,
        IsCompileRequired = 1,
        IsNetworkRevoked = 2
    }
}
