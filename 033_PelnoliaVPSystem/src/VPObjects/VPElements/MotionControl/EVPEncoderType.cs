/*
 * Encoder kinds with explicit values: 0 none, 1 absolute, 2 incremental.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public enum EVPEncoderType
    {
        NoneEncoder = 0,
        AbsoluteEncoder = 1,
        IncrementalEncoder = 2
    }
}
