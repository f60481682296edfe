namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    public interface IVPAutoCompleteBoxViewModel : IDisposable
    {
        event EventHandler FilterListChanged;

        /// <summary>
        /// Gets or sets the search string.
        /// </summary>
        /// <value>
        /// The search string.
        /// </value>
        string SearchString { get; set; }

        /// <summary>
        /// Gets the number of items to show.
        /// </summary>
        /// <value>The number of items to show.</value>
        int NumberOfItemsToShow { get; }

        /// <summary>
        /// Gets the filtered collection.
        /// </summary>
        /// <value>The filtered collection.</value>
        ICollectionView FilteredCollection { get; }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        IVPAutoCompleteBoxFilterableItem SelectedItem { get; }

        bool IsAutoCompletionEnabled { get; }

        EVPAutoCompleteViewModelType ViewModelType { get; }

        /// <summary>
        /// Settable, unlike the other flags here, so input errors can be reported back.
        /// </summary>
        bool IsInputError { get; set; }
        bool HandleNoneSelection { get; }

        /// <summary>
        /// Generic so callers pass concrete item types; TS must implement
        /// IVPAutoCompleteBoxFilterableItem.
        /// </summary>
        void SetSelectedItem<TS>(TS selectedItem)
        where TS : IVPAutoCompleteBoxFilterableItem;

        void UpdateSourceCollection<TS>(IEnumerable<TS> sourceCol)
        where TS : IVPAutoCompleteBoxFilterableItem;

        void UpdateFilteredCollection();

        /// <summary>
        /// Searches the collection passed in, not a stored source.
        /// </summary>
        IVPAutoCompleteBoxFilterableItem FindFilterableItemByText(IEnumerable<IVPAutoCompleteBoxFilterableItem> sourceCol, string text);

        /// <summary>
        /// Takes an EVPItemStatus alongside the items, unlike UpdateSourceCollection.
        /// </summary>
        void UpdateSourceCollectionDefered<TS>(EVPItemStatus state, IEnumerable<TS> sourceCol)
        where TS : IVPAutoCompleteBoxFilterableItem;
    }
}
