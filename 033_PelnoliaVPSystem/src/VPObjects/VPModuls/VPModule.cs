/*
 * Abstract base for module items that adds nothing to VPItem and passes owner, data and project to
 * its constructor.
 */
namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

    public abstract class VPModule : VPItem
    {
        protected VPModule(
            IVPItemOwner owner,
            IVPItemDataObject data,
            IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }
    }
}
