/*
 * License kinds: Education to Lite take 0 to 3, Invalid is -1 and Trial 9999.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPLicenseType
    {
        Invalid = -1,
        Trial = 9999,
        Education = 0,
        Standard = 1,
        Professional = 2,
        Lite = 3
    }
}
