/*
 * Exposes an item's sub-item collection and its owning project, both read-only.
 */
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPAddExtension
    {
        VPItemCollection SubItems { get; }
        IVPProject OwnerProject { get; }
    }
}
