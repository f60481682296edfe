/*
 * Physical axis kinds numbered 1 to 5, with NoneMotionAxis at 255.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPMcAxisPhysicalType
    {
        V1000 = 1,
        Sigma5 = 2,
        Sigma7 = 3,
        VirtualAxis = 4,
        ExternalEncoder = 5,
        NoneMotionAxis = 255,

        /// <summary>
        /// Second names for existing values; Unknown and Invalid both equal NoneMotionAxis, 255.
        /// </summary>
        Virtual = VirtualAxis,
        Unknown = NoneMotionAxis,
        Invalid = NoneMotionAxis
    }
}
