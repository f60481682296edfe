/*
 * Byte-backed value trend kinds valued 0 to 3, with Undefined as 0xFF.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPValueTrends : byte
    {
        Similar,
        ScaleUp,
        ScaleDown,
        ScalePitched,

        Undefined = 0xFF
    }
}
