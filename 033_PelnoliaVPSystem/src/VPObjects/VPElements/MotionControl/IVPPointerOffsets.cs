/*
 * Holds four settable uint offsets and a Clear method to reset them.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPPointerOffsets
    {
        uint ParameterInfo { get; set; }
        uint DigitalInputs { get; set; }
        uint StatusWordDetail { get; set; }
        uint StatusAcyclicCom { get; set; }
        void Clear();
    }
}
