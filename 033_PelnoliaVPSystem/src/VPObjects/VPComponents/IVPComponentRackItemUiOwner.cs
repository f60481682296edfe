using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Describes a rack item UI owner e.g. signal modules, racks etc.
    /// Can be used to cast component objects to IVPComponentRackItemUiOwner to access their UI member.
    /// Warning this should not be used in layers order then class library.
    /// </summary>
    public interface IVPComponentRackItemUiOwner
    {
        #region "Properties"

        /// <summary>
        /// Gets the ui member for a rack item ui.
        /// </summary>
        IVPDeviceRackItemViewModel DeviceRackItemViewModel { get; }       
        #endregion
    }
}
