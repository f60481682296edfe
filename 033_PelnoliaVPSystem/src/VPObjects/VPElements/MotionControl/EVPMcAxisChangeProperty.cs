/*
 * Kinds of axis change with implicit values from 0 in declaration order; inserting a member shifts
 * the value of every member after it.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public enum EVPMcAxisChangeProperty
    {
        General,
        MachineCycleSettings,
        PositionLimits,
        UserUnits,
        DynamicLimits,
        MappingSettings,
        Rename,
        AxisType
    }
}
