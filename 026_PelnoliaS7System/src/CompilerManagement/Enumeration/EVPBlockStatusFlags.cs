/*
 * Byte-backed flag names valued 0 to 8 in order, not bit masks.
 */
namespace Pelnolia.S7System.CompilerManagement.Enumeration
{
    public enum EVPBlockStatusFlags : byte
    {
        Er,
        Vke,
        Sta,
        Or,
        Os,
        Ov,
        A0,
        A1,
        Bie
    }
}
