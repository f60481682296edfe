/*
 * Axis application kinds 0 to 2, with Unknown set apart at 15.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPMcAxisAppType
    {
        Unknown = 15,
        SpeedAxis = 0,
        PositioningAxis = 1,
        ExternalEncoder = 2
    }
}
