/*
 * Axis software kinds: modulo 0 and limited 1, with Unknown at -1.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPMcAxisSoftwareType
    {
        Unknown = -1,
        ModuloAxis = 0,
        LimitedAxis = 1
    }
}
