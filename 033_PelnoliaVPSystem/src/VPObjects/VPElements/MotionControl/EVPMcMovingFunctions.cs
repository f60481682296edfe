/*
 * Motion function codes with explicit values 0 to 9; CamOut and GearOut are numbered after Home,
 * not next to CamIn and GearIn.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public enum EVPMcMovingFunctions
    {
        Stop = 0,
        Halt = 1,
        MoveRelative = 2,
        MoveAbsolute = 3,
        MoveVelocity = 4,
        CamIn = 5,
        GearIn = 6,
        Home = 7,
        CamOut = 8,
        GearOut = 9
    }
}
