/*
 * Administration function codes numbered explicitly from 0 to 10, so each name keeps its number
 * even if members are reordered.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public enum EVPMcAdministrationFunctions
    {
        Power       = 0,
        Reset       = 1,
        ReadStatus  = 2,
        ReadAxisError = 3,
        ReadParameter = 4,
        WriteParameter = 5,
        ReadActualPosition = 6,
        ReadActualVelocity = 7,
        ReadAxisInfo = 8,
        ReadMotionState = 9,
        CamTableSelect = 10
    }
}
