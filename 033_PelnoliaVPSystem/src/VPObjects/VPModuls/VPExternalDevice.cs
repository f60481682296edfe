/*
 * Declares an abstract device base that adds nothing to VPDevice beyond a protected constructor
 * passing owner, data and project straight to it.
 */
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Super Class for devices.
    /// </summary>
    public abstract class VPExternalDevice : VPDevice
    {
        #region constructors

        protected VPExternalDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }
        #endregion
    }
}
