/*
 * Whether an axis is physical, 1, or virtual, 2; Unknown is 0, the default value.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPMcAxisHwType
    {
        Unknown = 0,
        PhysicalAxis = 1,
        VirtualAxis = 2
    }
}
