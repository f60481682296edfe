/*
 * Manages a uint of supported functions; reset, enable and disable each return a uint, and
 * IsFunctionEnabled tests one function.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPMotionControlFunctions
    {
        uint SupportedFunctions { get; set; }
        uint SetToDefault       ();
        uint EnableFunction     (uint function);
        uint DisableFunction    (uint function);
        bool IsFunctionEnabled  (uint function);
    }
}
