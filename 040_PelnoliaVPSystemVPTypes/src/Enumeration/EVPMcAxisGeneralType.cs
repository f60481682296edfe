/*
 * Axis kinds 0 to 4, with the virtual speed and positioning axes first.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPMcAxisGeneralType
    {
        VirtualSpeedAxis = 0,
        VirtualPositioningAxis = 1,
        SpeedAxis = 2,
        PositioningAxis = 3,
        ExternalEncoder = 4
    }
}
