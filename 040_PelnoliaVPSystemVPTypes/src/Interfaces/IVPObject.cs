namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Interface for all available object in EVA.
    /// </summary>
    public interface IVPObject : IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Gets or sets the data context of this element.
        /// </summary>
        object DataContext { get; set; }

        /// <summary>
        /// Raises change notification by name; pass the exact property name.
        /// </summary>
        void OnPropertyChanged(string propertyName);

        /// <summary>
        /// Reports object-level changes as EVPStatusChangeType, separate from property
        /// notifications.
        /// </summary>
        void OnObjectChanged(EVPStatusChangeType message);

        /// <summary>
        /// Signalize, that the change notification handling of the ViewModels is
        /// suspended by using the corresponding concrete methods of <see cref="VPView_ViewModel_ViewModel_Events"/> or
        /// one of the methods of the sender type specific base class, that uses <see cref="VPView_ViewModel_ViewModel_Events"/>
        /// </summary>
        /// <remarks>
        /// No more usages outside of Tests. The use-case is solved by the HardwareTreeModel as replacement for
        /// TreeViewController.SuppressRefreshTree.
        /// </remarks>
        bool IsObjectChangeNotificationSuspended { get; }
       
        /// <summary>
        /// Returns void, so callers cannot await its completion.
        /// </summary>
        void OnDisposeAsync();        
    }
}
