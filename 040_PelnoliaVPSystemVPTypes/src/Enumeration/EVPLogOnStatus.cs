/*
 * Outcome of a log-on, numbered implicitly: UnKnown 0, Succsess 1, Failed 2.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPLogOnStatus
    {
        UnKnown,
        Succsess,
        Failed
    }
}
