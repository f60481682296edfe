using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Base of the axis components of a drive device; each fieldbus builds its own axis.
    /// </summary>
    public abstract class VPComponentDriveAxis : VPComponentIo
    {
        protected VPComponentDriveAxis(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }
    }
}
