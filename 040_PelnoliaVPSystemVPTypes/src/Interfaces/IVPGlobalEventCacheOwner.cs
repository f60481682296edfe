/*
 * A single flag telling whether the owner counts among the project children.
 */
namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    public interface IVPGlobalEventCacheOwner
    {
        bool IsProjectChildren { get; }
    }
}
