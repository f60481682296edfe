namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

    /// <summary>
    /// Interface which describes a component placeholder (rack position)
    /// </summary>
    public interface IVPComponentPlaceholder
    {
        #region "Properties"

        /// <summary>
        /// Gets the value of a bool that indicates whether the placeholder is empty or not.
        /// If the placeholder contains a component this value will return false, otherwise it will return true.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Gets the rack number of this placeholder.
        /// </summary>
        int RackNumber { get; }

        /// <summary>
        /// Gets the slot number of this placeholder.
        /// </summary>
        int SlotNumber { get; }

        /// <summary>
        /// Sets or gets the component hosted by this placeholder.
        /// </summary>
        IVPComponent Component { get; set; }
        #endregion
    }
}
