namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Windows;
    using Pelnolia.VPSystem.VPObjects.VPData;

    using Pelnolia.VPSystem.VPTypes.BaseTypes;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Provides access to access UI member of a component or an element.
    /// </summary>
    public interface IVPItemUIOwner
    {
        /// <summary>
        /// Gets or sets the UI compoenent of an component or element.
        /// </summary>
        IVPItemUI ItemUI { get; set; }

        /// <summary>
        /// Gets a value indicating whether the notification should process 
        /// </summary>
        bool IsObjectChangeNotificationSuspended { get; }
    }
}
