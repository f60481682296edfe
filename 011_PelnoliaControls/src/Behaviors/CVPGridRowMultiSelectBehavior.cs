/*
 * Keeps a CVPGrid's selected rows and a bound list of data items in step in both directions,
 * through the attached SelectedItems property. Setting the property selects the rows whose Data is
 * in the list. It then hooks the list's CollectionChanged event and the grid's
 * SelectedRowsCollectionChanged and DataContextChanged events. Each direction's handler unhooks
 * the other side's event while it writes, so a change is not echoed back. A static weak table
 * finds the grid for a list, because the list's event gives only the list as sender.
 */
using Infragistics.Controls.Grids;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Controls.Behaviors
{
    public class CVPGridRowMultiSelectBehavior
    {
        /// <summary>
        /// Typed as INotifyCollectionChanged, but the first selection and grid-to-list writes also
        /// need the value to be an IList; a list that is not an IList is still watched for changes.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems",
                typeof(INotifyCollectionChanged), typeof(CVPGridRowMultiSelectBehavior),
                new UIPropertyMetadata(null, SelectedItemsPropertyChanged));

        /// <summary>
        /// Maps each bound list back to its grid, because a list's CollectionChanged gives only the
        /// list as sender. One grid per list: binding the same list to another grid replaces the
        /// entry. The list is held weakly, and its grid only while the list lives, so a closed grid
        /// and its list are collected without the property being cleared.
        /// </summary>
        private static readonly ConditionalWeakTable<INotifyCollectionChanged, CVPGrid> SelectedItemsGridMap
            = new ConditionalWeakTable<INotifyCollectionChanged, CVPGrid>();

        public static INotifyCollectionChanged GetSelectedItems(DependencyObject obj)
        {
            return (INotifyCollectionChanged)obj.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(DependencyObject obj, INotifyCollectionChanged value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// For the old list, stop listening and detach this grid's handlers. For the new list,
        /// select the matching rows, listen both ways, then
        /// record the pair.
        /// </summary>
        private static void SelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only CVPGrid targets are wired; on any other element the property holds a value but
            // nothing is hooked.
            if (!(d is CVPGrid grid))
            {
                return;
            }
            INotifyCollectionChanged oldSelectedItems = e.OldValue as INotifyCollectionChanged;
            if (oldSelectedItems != null)
            {
                UnsubscribeFromSelectedItemsEvents(oldSelectedItems);
                UnsubscribeFromGridEvents(grid);
            }

            if (!(e.NewValue is INotifyCollectionChanged newSelectedItems))
            {
                return;
            }

            // The first selection runs before the grid's events are hooked, so selecting those
            // rows does not write them back into the list they were read from.
            InitialSynchronization(newSelectedItems, grid);
            SubscribeToSelectedItemsEvents(newSelectedItems);
            SubscribeToGridEvents(grid);

            StoreSelectedItemsGridPair(newSelectedItems, oldSelectedItems, grid);
        }

        private static void InitialSynchronization(INotifyCollectionChanged newSelectedItems, CVPGrid grid)
        {
            // A list that is not an IList gets no first selection; only its later Add, Remove and
            // Reset notifications reach the grid.
            if (!(newSelectedItems is IList selectedItems))
            {
                return;
            }

            if (selectedItems.Count > 0)
            {
                // Matching is by reference, because Data and the item are compared as objects; an
                // equal but distinct instance finds no row. With list items A and B and only A
                // shown in the grid, just A's row is selected.
                IEnumerable<Row> rowsMatchingNewModelItems = selectedItems.Cast<object>()
                                                                          .Select(newModelItem =>
                                                                              grid.Rows.FirstOrDefault(
                                                                                  row => row.Data == newModelItem))
                                                                          .Where(matchingRow => matchingRow != null);

                // ToList runs the whole lookup over grid.Rows before the first row is added to the
                // selection.
                foreach (Row matchingRow in rowsMatchingNewModelItems.ToList())
                {
                    grid.SelectionSettings.SelectedRows.Add(matchingRow);
                }
            }
        }

        private static void StoreSelectedItemsGridPair(INotifyCollectionChanged newSelectedItems,
                                     INotifyCollectionChanged oldSelectedItems, CVPGrid grid)
        {
            // The old list's entry is removed only if it still points at this grid, so an old list
            // that has since been bound to another grid keeps that grid.
            if (oldSelectedItems != null && GetGrid(oldSelectedItems) == grid)
            {
                SelectedItemsGridMap.Remove(oldSelectedItems);
            }

            // Removing first keeps Add from throwing when the same list is bound again.
            SelectedItemsGridMap.Remove(newSelectedItems);
            SelectedItemsGridMap.Add(newSelectedItems, grid);
        }

        private static CVPGrid GetGrid(INotifyCollectionChanged selectedItems)
        {
            SelectedItemsGridMap.TryGetValue(selectedItems, out CVPGrid grid);
            return grid;
        }

        private static void SubscribeToGridEvents(CVPGrid grid)
        {
            grid.SelectedRowsCollectionChanged += OnGridSelectedRowsCollectionChanged;
            grid.DataContextChanged += OnGridDataContextChanged;
        }

        private static void UnsubscribeFromGridEvents(CVPGrid grid)
        {
            grid.SelectedRowsCollectionChanged -= OnGridSelectedRowsCollectionChanged;
            grid.DataContextChanged -= OnGridDataContextChanged;
        }

        private static void SubscribeToSelectedItemsEvents(INotifyCollectionChanged selectedItems)
        {
            selectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        private static void UnsubscribeFromSelectedItemsEvents(INotifyCollectionChanged selectedItems)
        {
            selectedItems.CollectionChanged -= OnSelectedItemsChanged;
        }

        /// <summary>
        /// Applies a change in the bound list to the grid. Add selects rows whose Data is a new
        /// item, Remove unselects selected rows whose Data is an old item, and Reset clears the
        /// selection without reselecting anything still in the list. Other actions change nothing.
        /// </summary>
        private static void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            CVPGrid grid = GetGrid(sender as INotifyCollectionChanged);

            if (grid == null)
            {
                return;
            }

            // Grid events are off while the selection is edited, so
            // OnGridSelectedRowsCollectionChanged does not write the same change back into the
            // list; they are re-added at the end.
            UnsubscribeFromGridEvents(grid);

            if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                grid.SelectionSettings.SelectedRows.Clear();
            }

            if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                // Uses the same reference match as InitialSynchronization; a new item with no row
                // in the grid is ignored.
                IEnumerable<Row> rowsMatchingNewModelItems = notifyCollectionChangedEventArgs.NewItems.Cast<object>()
                                                                                             .Select(
                                                                                                 newModelItem =>
                                                                                                     grid.Rows
                                                                                                         .FirstOrDefault(
                                                                                                             row =>
                                                                                                                 row.Data == newModelItem))
                                                                                             .Where(matchingRow =>
                                                                                                 matchingRow !=
                                                                                                 null);

                foreach (Row matchingRow in rowsMatchingNewModelItems)
                {
                    grid.SelectionSettings.SelectedRows.Add(matchingRow);
                }
            }

            if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                // Only selected rows are searched, so removing an item whose row is not selected
                // does nothing.
                IEnumerable<Row> rowsMatchingOldModelItems = notifyCollectionChangedEventArgs.OldItems.Cast<object>()
                                                                                             .Select(
                                                                                                 oldModelItem =>
                                                                                                     grid.SelectionSettings
                                                                                                         .SelectedRows
                                                                                                         .FirstOrDefault(
                                                                                                             row =>
                                                                                                                 row.Data == oldModelItem))
                                                                                             .Where(matchingRow =>
                                                                                                 matchingRow !=
                                                                                                 null);

                foreach (Row matchingRow in rowsMatchingOldModelItems)
                {
                    grid.SelectionSettings.SelectedRows.Remove(matchingRow);
                }
            }
            SubscribeToGridEvents(grid);
        }

        private static void OnGridSelectedRowsCollectionChanged(object sender, SelectionCollectionChangedEventArgs<SelectedRowsCollection> e)
        {
            if (!(sender is CVPGrid grid))
            {
                return;
            }

            // Writing needs IList; a list that is only INotifyCollectionChanged gets no updates
            // from the grid.
            if (!(GetSelectedItems(grid) is IList selectedItems))
            {
                return;
            }

            // The list's handler is off during the writes so that OnSelectedItemsChanged does not
            // apply them to the grid again. The cast holds because the value was read through
            // GetSelectedItems.
            UnsubscribeFromSelectedItemsEvents((INotifyCollectionChanged)selectedItems);

            // An empty new selection clears the whole list, including items that never had a row
            // in the grid.
            if (e.NewSelectedItems.Count == 0)
            {
                selectedItems.Clear();
            }
            else
            {
                // Only the difference is applied. With previous rows {r1, r2} and new rows {r2,
                // r3}, r3's Data is added, r1's Data is removed, and r2's Data is left in place.
                e.NewSelectedItems.Except(e.PreviouslySelectedItems).ForEach(row => selectedItems.Add(row.Data));
                e.PreviouslySelectedItems.Except(e.NewSelectedItems).ForEach(row => selectedItems.Remove(row.Data));
            }

            SubscribeToSelectedItemsEvents((INotifyCollectionChanged)selectedItems);
        }

        /// <summary>
        /// After a DataContext change the grid stops writing selection changes into the list.
        /// List-to-grid updates still run, and their final SubscribeToGridEvents restores the
        /// grid's handlers on the next list change.
        /// </summary>
        private static void OnGridDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is CVPGrid grid))
            {
                return;
            }

            UnsubscribeFromGridEvents(grid);
        }
    }
}
