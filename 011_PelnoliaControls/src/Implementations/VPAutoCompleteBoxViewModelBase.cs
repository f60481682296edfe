/*
 * Base view model for an autocomplete box over items of type T. It copies the source into a list
 * and exposes at most NumberOfItemsToShow of them through an ICollectionView. It also tracks the
 * search text, the selected item and a few flags for binding. Setting SearchString raises
 * PropertyChanged, which a reactive subscription made during construction turns into a call to
 * UpdateFilteredCollection; that method does nothing here, and neither do the deferred-update and
 * text-lookup hooks, so derived classes fill them in. OnFilterItem supplies the match rule, which
 * is a case-insensitive prefix test on the text the filter callback returns. The
 * IVPAutoCompleteBoxViewModel members cast the caller's items to T and forward to the typed
 * methods, and Dispose drops the items, the view and the event subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Data;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Controls.Implementations
{
    public abstract partial class VPAutoCompleteBoxViewModelBase<T> : VPViewModelBase, IVPAutoCompleteBoxViewModel, IDisposable
        where T : IVPAutoCompleteBoxFilterableItem
    {
        /// <summary>
        /// Cap the constructor starts with; a source of 250 items gives a view over the first 100.
        /// </summary>
        private const int DefaultMaxNumberOfItems = 100;

        #region Data

        private ICollectionView _filteredCollection;
        private string _searchString = string.Empty;
        private T _selectedItem;
        private bool _showCollectionByEmptySearchString = true;
        private bool _isAutoCompletionEnabled;
        #endregion

        #region Construction and Finalization

        /// <summary>
        /// NumberOfItemsToShow must be set before InitializeAutoCompleteBox runs, because
        /// InitializeCollectionView reads it in Take; left at 0, a non-empty source would give an
        /// empty view.
        /// </summary>
        protected VPAutoCompleteBoxViewModelBase(IEnumerable<T> sourceCol, Func<T, string> filterCallback)
        {
            NumberOfItemsToShow = DefaultMaxNumberOfItems;
            InitializeAutoCompleteBox(sourceCol, filterCallback);
        }
        #endregion

        #region Initialization

        /// <summary>
        /// The order matters. The list and callback are stored first, then the view is built and
        /// refreshed once by a direct call, and only after that is the SearchString subscription
        /// made, so later changes to the search text drive the refresh.
        /// </summary>
        private void InitializeAutoCompleteBox(IEnumerable<T> sourceCol, Func<T, string> filterFunction)
        {
            // If either argument is null, this throws an ArgumentNullException that names no
            // parameter.
            if (sourceCol == null || filterFunction == null)
                throw new ArgumentNullException();

            // InternalItems is a list copy of the source made once here; UpdateSourceCollection
            // later rebuilds the view but leaves this list as it is.
            InternalItems = sourceCol.ToList();

            FilterCallback = filterFunction;

            InitializeCollectionView(InternalItems);

            //if the searchstring has changed, update the filtercollection
            Observable.FromEventPattern<PropertyChangedEventArgs>(this, "PropertyChanged")
                .Where(p => p.EventArgs.PropertyName == "SearchString")
                .Subscribe(UpdateFilteredCollection);
        }

        /// <summary>
        /// A null sequence becomes an empty list, and a non-empty one is cut to its first
        /// NumberOfItemsToShow items: with a cap of 100, 3 items stay 3 and 150 become 100. The
        /// result becomes FilteredCollection, and then the filter hook runs once with a null
        /// argument. Any exception is logged and not rethrown.
        /// </summary>
        protected virtual void InitializeCollectionView(IEnumerable<T> sourceCol)
        {
            try
            {
                var internalCol = sourceCol?.ToList() ?? new List<T>();

                var localCol = !internalCol.Any()
                    ? internalCol
                    : internalCol.Take(NumberOfItemsToShow);

                FilteredCollection = CollectionViewSource.GetDefaultView(localCol);

                UpdateFilteredCollection(null);
            }
            catch (Exception e)
            {
                VPLoggingFunctions.Error(this, e);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised only through OnFilterListChanged, which derived classes call after they refilter.
        /// </summary>
        public event EventHandler FilterListChanged;
        /// <summary>
        /// Raised by the SelectedItem setter with the new item, before the matching
        /// PropertyChanged.
        /// </summary>
        public event EventHandler<T> SelectionChanged;

        #endregion

        #region Properties and indexers

        /// <summary>
        /// Returns an ICollectionView for showing in the AutoCompletBox
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public ICollectionView FilteredCollection
        {
            get { return _filteredCollection; }
            set
            {
                // The equality check keeps bindings from refreshing when the same view is assigned
                // again.
                if (Equals(_filteredCollection, value)) return;
                _filteredCollection = value;
                RaisePropertyChanged(nameof(FilteredCollection));
            }
        }

        /// <summary>
        /// The maximal number of items, the AutoCompleteBox should show.
        /// You can adjust this property to show more items.
        /// </summary>
        public int NumberOfItemsToShow { get; set; }

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                // A real change raises PropertyChanged for SearchString, and the subscription
                // turns that into UpdateFilteredCollection. Null is accepted, and OnFilterItem
                // treats it like an empty string.
                if (Equals(_searchString, value)) return;
                _searchString = value;
                RaisePropertyChanged(nameof(SearchString));
            }
        }

        public virtual T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value)) return;
                _selectedItem = value;
                // SelectionChanged fires before PropertyChanged, so its handlers already see the
                // new value stored while bound views have not yet been told.
                OnSelectionChanged(_selectedItem);
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Decides what OnFilterItem returns for a blank search: true shows every item, false hides
        /// all of them.
        /// </summary>
        public bool ShowCollectionByEmptySearchString
        {
            get { return _showCollectionByEmptySearchString; }
            set
            {
                if (Equals(_showCollectionByEmptySearchString, value)) return;
                _showCollectionByEmptySearchString = value;
                RaisePropertyChanged(nameof(ShowCollectionByEmptySearchString));
            }
        }

        public bool IsAutoCompletionEnabled
        {
            get { return _isAutoCompletionEnabled; }
            set
            {
                if (Equals(_isAutoCompletionEnabled, value)) return;
                _isAutoCompletionEnabled = value;
                RaisePropertyChanged(nameof(IsAutoCompletionEnabled));
            }
        }

        /// <summary>
        /// Unlike the properties above, this one and IsInputError raise PropertyChanged on every
        /// assignment, even when the value is the same.
        /// </summary>
        public bool IsEmptyItemAllowed
        {
            get { return _isEmptyItemAllowed; }
            set
            {
                _isEmptyItemAllowed = value;
                RaisePropertyChanged(nameof(IsEmptyItemAllowed));
            }
        }

        public bool IsInputError
        {
            get { return _isInputError; }
            set
            {
                _isInputError = value;
                RaisePropertyChanged(nameof(IsInputError));
            }
        }

        public abstract EVPAutoCompleteViewModelType ViewModelType { get; }

        /// <summary>
        /// Set only by InitializeAutoCompleteBox and cleared to null by Dispose.
        /// </summary>
        protected List<T> InternalItems { get; set; }

        protected Func<T, string> FilterCallback { get; set; }

        IVPAutoCompleteBoxFilterableItem IVPAutoCompleteBoxViewModel.SelectedItem => SelectedItem;

        public virtual bool HandleNoneSelection => false;

        #endregion


        #region Private and protected methods

        /// <summary>
        /// A null, empty or whitespace SearchString returns ShowCollectionByEmptySearchString.
        /// Otherwise the callback's text must start with SearchString, ignoring case, so the search
        /// "ab" matches "Abc" but not "cab", and a null text never matches. The item is cast to T,
        /// so any other object throws InvalidCastException.
        /// </summary>
        protected virtual bool OnFilterItem(object item)
        {
            if (string.IsNullOrWhiteSpace(SearchString))
                return ShowCollectionByEmptySearchString;
            return FilterCallback.Invoke((T)item)?.StartsWith(SearchString, StringComparison.OrdinalIgnoreCase) ?? false;
        }

        /// <summary>
        /// Empty here. It is called once when the view is built, on each SearchString change with
        /// the event data, and with null through the interface method.
        /// </summary>
        protected virtual void UpdateFilteredCollection(EventPattern<PropertyChangedEventArgs> arg)
        {
        }

        /// <summary>
        /// Rebuilds FilteredCollection from the new sequence under the same cap; InternalItems is
        /// not touched.
        /// </summary>
        protected virtual void UpdateSourceCollection(IEnumerable<T> sourceCol)
        {
            InitializeCollectionView(sourceCol);
        }

        /// <summary>
        /// An extra virtual step used by the interface's UpdateSourceCollection, so a derived class
        /// can intercept that path apart from direct UpdateSourceCollection calls.
        /// </summary>
        protected virtual void UpdateInternalSourceCollection(IEnumerable<T> sourceCol)
        {
            UpdateSourceCollection(sourceCol);
        }

        /// <summary>
        /// Does nothing here; the interface's deferred update lands in this method together with
        /// the item status.
        /// </summary>
        protected virtual void UpdateSourceCollectionDeferedInternal(EVPItemStatus state, IEnumerable<T> sourceCol)
        {
        }

        protected void OnFilterListChanged()
        {
            FilterListChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void OnSelectionChanged(T e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        #endregion

        /// <summary>
        /// Only an item whose runtime type is exactly T is taken. Null, a subclass of T or another
        /// filterable type clears the selection to default(T). Both paths go through the
        /// SelectedItem setter, so SelectionChanged fires whenever the value changes.
        /// </summary>
        public void SetSelectedItem<TS>(TS selectedItem) where TS : IVPAutoCompleteBoxFilterableItem
        {
            if (selectedItem?.GetType() == typeof(T))
            {
                SelectedItem = (T)Convert.ChangeType(selectedItem, typeof(T));
            }
            else
                SelectedItem = default(T);
        }

        /// <summary>
        /// The cast needs the passed sequence to be usable as IEnumerable&lt;T&gt;, otherwise it
        /// throws InvalidCastException; a null sequence passes the cast and yields an empty view.
        /// </summary>
        void IVPAutoCompleteBoxViewModel.UpdateSourceCollection<TS>(IEnumerable<TS> sourceCol)
        {
            UpdateInternalSourceCollection((IEnumerable<T>)sourceCol);
        }

        void IVPAutoCompleteBoxViewModel.UpdateFilteredCollection()
        {
            UpdateFilteredCollection(null);
        }

        /// <summary>
        /// The default lookup returns null without reading its arguments.
        /// </summary>
        public virtual IVPAutoCompleteBoxFilterableItem FindFilterableItemByText(IEnumerable<IVPAutoCompleteBoxFilterableItem> sourceCol, string text)
        {
            return null;
        }

        void IVPAutoCompleteBoxViewModel.UpdateSourceCollectionDefered<TS>(EVPItemStatus state, IEnumerable<TS> sourceCol)
        {
            UpdateSourceCollectionDeferedInternal(state, (IEnumerable<T>)sourceCol);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #region Dispose

        /// <summary>
        /// Set on the first Dispose call so that later calls return at once; it is protected so
        /// derived classes can test it.
        /// </summary>
        protected bool DisposedValue;

        /// <summary>
        /// Releases the items, the view and the event subscribers once; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (DisposedValue)
                return;

            // Clearing the events detaches every subscriber, while setting FilteredCollection to
            // null still raises PropertyChanged for bound views.
            if (disposing)
            {
                FilterListChanged = null;
                SelectionChanged = null;
                InternalItems = null;
                FilteredCollection = null;
            }

            DisposedValue = true;
        }

        private bool _isEmptyItemAllowed;

        private bool _isInputError;
        #endregion
    }
}
