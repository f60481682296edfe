// Stand-in for the Infragistics XamGrid, written from its callers in this project: a plain WPF
// control that shows a row for each item of ItemsSource and a cell for each column, with the
// selection, activation, text editing, sorting, adding and deleting of rows that the project's
// grids hook into through the virtual On... methods. It has no grouping, child bands, filtering,
// column resizing, moving or pinning; the hooks of those are never called.
namespace Infragistics.Controls.Grids
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Infragistics.Controls.Grids.Primitives;

    public class XamGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(XamGrid),
            new FrameworkPropertyMetadata(null, (d, e) => ((XamGrid)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(XamGrid),
            new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth", typeof(ColumnWidth), typeof(XamGrid),
            new FrameworkPropertyMetadata(ColumnWidth.Auto, (d, e) => ((XamGrid)d).InvalidateRows()));
        public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register("RowHeight", typeof(RowHeight), typeof(XamGrid),
            new FrameworkPropertyMetadata(RowHeight.Dynamic, (d, e) => ((XamGrid)d).InvalidateRows()));
        public static readonly DependencyProperty ActiveItemProperty = DependencyProperty.Register("ActiveItem", typeof(object), typeof(XamGrid),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((XamGrid)d).OnActiveItemChanged(e.NewValue)));

        private readonly DockPanel _root;
        private readonly List<Column> _sortColumns = new List<Column>();
        private CellBase _activeCell;
        private CellBase _selectedCell;
        private Dictionary<string, object> _originalValues;

        public XamGrid()
        {
            ColumnLayout = new ColumnLayout(this);
            RowsManager = new RowsManager(this, null);
            SelectionSettings = new SelectionSettings(this);
            AddNewRowSettings = new AddNewRowSettings(this);
            RowSelectorSettings = new RowSelectorSettings(this);
            Columns.CollectionChanged += OnColumnsChanged;

            ScrollBar = new ScrollBar { Orientation = Orientation.Vertical, SmallChange = 1 };
            ScrollBar.ValueChanged += (sender, e) => Panel.InvalidateMeasure();
            DockPanel.SetDock(ScrollBar, Dock.Right);
            Panel = new RowsPanel(this);
            _root = new DockPanel { Children = { ScrollBar, Panel } };
            AddVisualChild(_root);
            Focusable = true;
        }

        public event EventHandler<SelectionCollectionChangedEventArgs<SelectedRowsCollection>> SelectedRowsCollectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Whether a text column is made for each property of the items while no column is given.</summary>
        public bool AutoGenerateColumns
        {
            get { return (bool)GetValue(AutoGenerateColumnsProperty); }
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }

        /// <summary>The width of the columns whose layout sets none.</summary>
        public ColumnWidth ColumnWidth
        {
            get { return (ColumnWidth)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        public RowHeight RowHeight
        {
            get { return (RowHeight)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        /// <summary>The item of the active row.</summary>
        public object ActiveItem
        {
            get { return GetValue(ActiveItemProperty); }
            set { SetValue(ActiveItemProperty, value); }
        }

        public ColumnBaseCollection Columns { get; } = new ColumnBaseCollection();

        public RowCollection Rows => RowsManager.Rows;

        public RowsManager RowsManager { get; }

        public RowsPanel Panel { get; }

        public SelectionSettings SelectionSettings { get; }

        public EditingSettings EditingSettings { get; } = new EditingSettings();

        public AddNewRowSettings AddNewRowSettings { get; }

        public SortingSettings SortingSettings { get; } = new SortingSettings();

        public RowSelectorSettings RowSelectorSettings { get; }

        public ColumnResizingSettings ColumnResizingSettings { get; } = new ColumnResizingSettings();

        /// <summary>Whether the user is resizing a column; the stand-in offers no resizing.</summary>
        public bool IsColumnResizing { get; private set; }

        /// <summary>The cell being edited; null while no cell is.</summary>
        public CellBase CurrentEditCell { get; private set; }

        /// <summary>The cell that has the keyboard; setting it goes through OnActiveCellChanging, which may cancel it.</summary>
        public CellBase ActiveCell
        {
            get { return _activeCell; }
            set
            {
                if (value == _activeCell)
                    return;
                var args = new ActiveCellChangingEventArgs();
                OnActiveCellChanging(args);
                if (args.Cancel || (value != null && !IsEnabled))
                    return;
                if (CurrentEditCell != null && CurrentEditCell != value && !ExitEditMode(false))
                    return;
                CellBase previous = _activeCell;
                _activeCell = value;
                previous?.Control?.ApplyCellStyle();
                value?.Control?.ApplyCellStyle();
                if (value != null && !(value.Row is AddNewRow))
                    SetCurrentValue(ActiveItemProperty, value.Row.Data);
                if (value != null)
                    ScrollIntoView(value.Row);
                if (value != null && SettingsFor(value).IsOnCellActiveEditingEnabled)
                    EnterEditMode(value);
            }
        }

        internal ColumnLayout ColumnLayout { get; }

        internal ScrollBar ScrollBar { get; }

        protected virtual ScrollBar VerticalScrollBar => ScrollBar;

        /// <summary>
        /// Templates have no effect on this stub: its only visual child is the fixed DockPanel
        /// built in the constructor. The real XamGrid draws itself from its control template.
        /// </summary>
        protected override int VisualChildrenCount => 1;

        /// <summary>Starts editing the cell of the row; for a cell of another row, the row's first editable cell.</summary>
        public void EnterEditMode(Row row, CellBase cell)
        {
            EnterEditMode(cell != null && cell.Row == row ? cell : row?.Cells.FirstOrDefault(c => c.IsEditable));
        }

        /// <summary>Starts editing the cell where the grid's settings allow it; its row enters edit mode.</summary>
        public void EnterEditMode(CellBase cell)
        {
            if (cell == null || cell == CurrentEditCell || !CanEdit(cell) || !(cell.Row is Row row))
                return;
            if (CurrentEditCell != null && !ExitEditMode(false))
                return;
            if (ActiveCell != cell)
            {
                // Activating may be refused, or may itself start editing (IsOnCellActiveEditingEnabled).
                ActiveCell = cell;
                if (ActiveCell != cell || CurrentEditCell == cell)
                    return;
            }
            _originalValues = CellValues(row);
            OnRowEnteredEditMode(row);
            CurrentEditCell = cell;
            FrameworkElement editor = cell.Control?.BeginEdit();
            OnCellEnteredEditMode(cell as Cell, editor);
        }

        /// <summary>
        /// Ends editing: the typed value is written unless cancel is set. Returns false, and the
        /// cell stays in edit mode, where the typed text is no value of the cell's type or where
        /// OnRowExitingEditMode keeps the row in edit mode. A committed add row becomes a new item.
        /// </summary>
        public bool ExitEditMode(bool cancel)
        {
            CellBase cell = CurrentEditCell;
            if (cell == null)
                return true;
            var row = (Row)cell.Row;
            var newValues = new Dictionary<string, object>(_originalValues);
            string text = cell.Control?.EditText;
            bool parsed = TryParse(text, cell.ValueType, out object value);
            if (!cancel && !parsed && text != null)
                return false;
            if (parsed && cell.Column.Key != null)
                newValues[cell.Column.Key] = value;
            if (OnRowExitingEditMode(row, _originalValues, newValues, cancel))
                return false;
            CurrentEditCell = null;
            if (!cancel && parsed)
                cell.Value = value;
            cell.Control?.EndEdit();
            if (!cancel && row is AddNewRow addNewRow)
                AddItem(addNewRow);
            OnRowExitedEditMode(row);
            return true;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _root;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            CellControlBase control = FindAncestor<CellControlBase>(e.OriginalSource as DependencyObject);
            if (control == null || control.Cell.IsEditing)
                return;
            Focus();
            if (control is RowSelectorCellControl)
            {
                if (control.Cell.Row is Row selectorRow && !(selectorRow is AddNewRow))
                    SelectRow(selectorRow, InvokeAction.Click);
                return;
            }
            ActiveCell = control.Cell;
            OnCellClicked(control.Cell as Cell);
            if (e.ClickCount == 2)
                OnCellDoubleClicked(control.Cell as Cell);
            if (SettingsFor(control.Cell).IsMouseActionEditingEnabled == MouseEditingAction.SingleClick || e.ClickCount == 2)
                EnterEditMode(control.Cell);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollBar.Value = Math.Max(ScrollBar.Minimum, Math.Min(ScrollBar.Maximum, ScrollBar.Value - Math.Sign(e.Delta) * 3));
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            CellBase cell = ActiveCell;
            // Only the arrows, Return, F2 and Escape are handled here. The real XamGrid also moves
            // between cells with Tab.
            switch (e.Key)
            {
                case Key.Up:
                case Key.Down:
                case Key.Left:
                case Key.Right:
                    if (cell != null && CurrentEditCell == null)
                        e.Handled = MoveActiveCell(cell, e.Key);
                    break;
                case Key.Return:
                    if (CurrentEditCell != null)
                        e.Handled = ExitEditMode(false);
                    else if (cell != null && SettingsFor(cell).IsEnterKeyEditingEnabled)
                    {
                        EnterEditMode(cell);
                        e.Handled = CurrentEditCell != null;
                    }
                    break;
                case Key.F2:
                    if (cell != null && CurrentEditCell == null && SettingsFor(cell).IsF2EditingEnabled)
                    {
                        EnterEditMode(cell);
                        e.Handled = CurrentEditCell != null;
                    }
                    break;
                case Key.Escape:
                    if (CurrentEditCell != null)
                        e.Handled = ExitEditMode(true);
                    break;
            }
        }

        // The On... methods below tell a derived grid what happens. The grid has done its own work
        // when it calls them, so the notifications do nothing more here, and the questions (those
        // that return bool: true cancels) cancel nothing.

        /// <summary>Called for each row made for a new item.</summary>
        protected virtual void OnInitializeRow(Row row)
        {
        }

        /// <summary>Called before a row's item is removed; true keeps it.</summary>
        protected virtual bool OnRowDeleting(Row row)
        {
            return false;
        }

        protected virtual void OnRowDeleted(Row row)
        {
        }

        /// <summary>Called before a new item is added at index; true drops it.</summary>
        protected virtual bool OnRowAdding(Row row, int index)
        {
            return false;
        }

        protected virtual void OnRowAdded(Row row)
        {
        }

        /// <summary>
        /// Selects the row as the grid's RowSelection allows: with Multiple, a click with Ctrl adds
        /// or removes it, otherwise it becomes the only selected row. Returns true where rows
        /// cannot be selected.
        /// </summary>
        protected virtual bool SelectRow(Row row, InvokeAction action)
        {
            var selected = SelectionSettings.SelectedRows;
            if (SelectionSettings.RowSelection == SelectionType.None)
                return true;
            if (SelectionSettings.RowSelection == SelectionType.Multiple && action == InvokeAction.Click
                && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
                row.IsSelected = !row.IsSelected;
            else if (selected.Count != 1 || selected[0] != row)
            {
                selected.Clear();
                selected.Add(row);
            }
            return false;
        }

        /// <summary>Called when a cell is clicked: selects its row or the cell, as CellClickAction says.</summary>
        protected virtual void OnCellClicked(Cell cell)
        {
            if (cell == null || !(cell.Row is Row row) || row is AddNewRow)
                return;
            if (SelectionSettings.CellClickAction == CellSelectionAction.SelectRow)
            {
                SelectRow(row, InvokeAction.Click);
                return;
            }
            if (SelectionSettings.CellSelection == SelectionType.None)
                return;
            if (_selectedCell != null && _selectedCell != cell)
                _selectedCell.IsSelected = false;
            cell.IsSelected = true;
            _selectedCell = cell;
        }

        protected virtual void OnCellDoubleClicked(Cell cell)
        {
        }

        /// <summary>Called before the active cell changes; set Cancel to keep it.</summary>
        protected virtual void OnActiveCellChanging(ActiveCellChangingEventArgs e)
        {
        }

        protected virtual void OnRowEnteredEditMode(Row row)
        {
        }

        /// <summary>
        /// Called before a row leaves edit mode, with the values before editing and the values
        /// typed; cancel tells that the edit is being dropped. True keeps the row in edit mode.
        /// </summary>
        protected virtual bool OnRowExitingEditMode(Row row, Dictionary<string, object> originalCellValues, Dictionary<string, object> newCellValues, bool cancel)
        {
            return false;
        }

        protected virtual void OnRowExitedEditMode(Row row)
        {
        }

        /// <summary>Called once a cell's editor shows; editor is null where the cell is out of view.</summary>
        protected virtual void OnCellEnteredEditMode(Cell cell, FrameworkElement editor)
        {
        }

        /// <summary>Called before the rows are sorted by a column; true leaves them as they are.</summary>
        protected virtual bool OnColumnSorting(Column column, SortDirection sortDirection)
        {
            return false;
        }

        protected virtual void OnColumnSorted(Column column, SortDirection sortDirection)
        {
        }

        /// <summary>Called after the columns were laid out for new items.</summary>
        protected virtual void OnColumnLayoutAssigned(ColumnLayoutAssignedEventArgs e)
        {
        }

        protected virtual void OnColumnVisibilityChanged(ColumnVisibilityChangedEventArgs e)
        {
        }

        protected virtual void OnRowExpansionChanged(ExpandableRowBase row)
        {
        }

        // The stand-in offers no column resizing, moving or pinning, so it never calls these.
        protected virtual void OnColumnResized(Collection<Column> columns)
        {
        }

        protected virtual void OnColumnDropped(Column column, DropOperationType type, int newIndex, int previousIndex)
        {
        }

        protected virtual void OnColumnFixedStateChanged(Column column, FixedState previousFixedState)
        {
        }

        protected virtual bool OnColumnDragStart(Column column)
        {
            return false;
        }

        protected virtual void OnColumnDragEnded(Column column)
        {
        }

        internal void InvalidateRows()
        {
            Panel?.ResetRows(true);
        }

        internal void InitializeRow(Row row)
        {
            OnInitializeRow(row);
        }

        internal void RowExpansionChanged(ExpandableRowBase row)
        {
            OnRowExpansionChanged(row);
        }

        internal void ColumnVisibilityChanged(ColumnBase column)
        {
            InvalidateRows();
            OnColumnVisibilityChanged(new ColumnVisibilityChangedEventArgs(column));
        }

        internal void OnSelectedRowsChanged(SelectionCollectionChangedEventArgs<SelectedRowsCollection> e)
        {
            foreach (Row row in e.PreviouslySelectedItems.Union(e.NewSelectedItems))
            {
                row.Control?.ApplySelection();
                foreach (CellBase cell in row.Cells)
                    cell.Control?.ApplyCellStyle();
            }
            SelectedRowsCollectionChanged?.Invoke(this, e);
        }

        /// <summary>Sorts the rows by the column: first in FirstSortDirection, then the other way each time.</summary>
        internal void SortBy(Column column)
        {
            SortDirection direction = column.SortDirection == SortDirection.None ? SortingSettings.FirstSortDirection
                : column.SortDirection == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
            if (direction == SortDirection.None || OnColumnSorting(column, direction))
                return;
            if (!SortingSettings.AllowMultipleColumnSorting)
            {
                foreach (Column other in _sortColumns.Where(other => other != column))
                    other.SortDirection = SortDirection.None;
                _sortColumns.Clear();
            }
            _sortColumns.Remove(column);
            _sortColumns.Insert(0, column);
            column.SortDirection = direction;
            RefreshRows();
            Panel.ResetRows(true);
            OnColumnSorted(column, direction);
        }

        /// <summary>The rows in the order of the sorted columns, the last one sorted first.</summary>
        internal IEnumerable<Row> Sort(List<Row> rows)
        {
            IOrderedEnumerable<Row> sorted = null;
            foreach (Column column in _sortColumns)
            {
                Func<Row, object> key = row => row.Cells.FirstOrDefault(cell => cell.Column == column)?.Value;
                bool descending = column.SortDirection == SortDirection.Descending;
                sorted = sorted == null
                    ? (descending ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance))
                    : (descending ? sorted.ThenByDescending(key, ValueComparer.Instance) : sorted.ThenBy(key, ValueComparer.Instance));
            }
            return sorted ?? (IEnumerable<Row>)rows;
        }

        internal void DeleteRow(Row row)
        {
            var items = ItemsSource as IList;
            if (items == null || items.IsReadOnly || items.IsFixedSize || OnRowDeleting(row))
                return;
            if (CurrentEditCell?.Row == row)
                ExitEditMode(true);
            if (ActiveCell?.Row == row)
                ActiveCell = null;
            items.Remove(row.Data);
            RefreshRows();
            OnRowDeleted(row);
        }

        private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return (T)element;
        }

        private static bool TryParse(string text, Type type, out object value)
        {
            value = null;
            if (text == null)
                return false;
            if (type == typeof(string) || type == typeof(object))
            {
                value = text;
                return true;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (text.Length == 0)
                return target != type || !type.IsValueType;
            try
            {
                value = TypeDescriptor.GetConverter(target).ConvertFromString(null, CultureInfo.CurrentCulture, text);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e.InnerException is FormatException || e.InnerException is OverflowException)
            {
                return false;
            }
        }

        private static Dictionary<string, object> CellValues(RowBase row)
        {
            var values = new Dictionary<string, object>();
            foreach (CellBase cell in row.Cells.Where(cell => cell.Column.Key != null))
                values[cell.Column.Key] = cell.Value;
            return values;
        }

        private EditingSettingsBase SettingsFor(CellBase cell)
        {
            return cell.Row is AddNewRow ? (EditingSettingsBase)AddNewRowSettings : EditingSettings;
        }

        private bool CanEdit(CellBase cell)
        {
            if (!cell.IsEditable)
                return false;
            return cell.Row is AddNewRow ? AddNewRowSettings.AllowAddNewRow != AddNewRowLocation.None : EditingSettings.AllowEditing != EditingType.None;
        }

        /// <summary>Makes an item of the items' type from the add row's values and adds it, unless OnRowAdding drops it.</summary>
        private void AddItem(AddNewRow addNewRow)
        {
            var items = ItemsSource as IList;
            Type type = items?.GetType().GetInterfaces().Concat(new[] { items.GetType() })
                .Where(candidate => candidate.IsGenericType && candidate.GetGenericTypeDefinition() == typeof(IList<>))
                .Select(candidate => candidate.GetGenericArguments()[0]).FirstOrDefault();
            if (items == null || items.IsReadOnly || items.IsFixedSize || type == null || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return;
            object item = Activator.CreateInstance(type);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
            foreach (KeyValuePair<string, object> value in (IDictionary<string, object>)addNewRow.Data)
            {
                PropertyDescriptor property = properties.Find(value.Key, false);
                if (property != null && !property.IsReadOnly && TryParse(Convert.ToString(value.Value, CultureInfo.CurrentCulture), property.PropertyType, out object typed))
                    property.SetValue(item, typed);
            }
            int index = addNewRow == RowsManager.AddNewRowTop ? 0 : items.Count;
            var row = new Row(RowsManager, item);
            if (OnRowAdding(row, index))
                return;
            RowsManager.Adopt(row);
            items.Insert(index, item);
            RowsManager.Renew(addNewRow);
            RefreshRows();
            OnInitializeRow(row);
            ScrollIntoView(row);
            OnRowAdded(row);
        }

        private bool MoveActiveCell(CellBase cell, Key key)
        {
            List<RowBase> rows = Panel.DisplayRows();
            int rowIndex = rows.IndexOf(cell.Row);
            List<CellBase> cells = cell.Row.Cells.Where(c => c.Column.Visibility == Visibility.Visible).ToList();
            int columnIndex = cells.IndexOf(cell);
            if (key == Key.Left || key == Key.Right)
            {
                int next = columnIndex + (key == Key.Left ? -1 : 1);
                if (next < 0 || next >= cells.Count)
                    return false;
                ActiveCell = cells[next];
                return true;
            }
            int target = rowIndex + (key == Key.Up ? -1 : 1);
            if (target < 0 || target >= rows.Count)
                return false;
            CellBase moved = rows[target].Cells.FirstOrDefault(c => c.Column == cell.Column);
            if (moved == null)
                return false;
            ActiveCell = moved;
            if (rows[target] is Row row && !(row is AddNewRow) && SelectionSettings.CellClickAction == CellSelectionAction.SelectRow)
                SelectRow(row, InvokeAction.Keyboard);
            return true;
        }

        private void ScrollIntoView(RowBase row)
        {
            int index = Panel.DisplayRows().IndexOf(row);
            if (index < 0)
                return;
            if (index < Panel.FirstShown)
                ScrollBar.Value = index;
            else if (Panel.ShownCount > 0 && index >= Panel.FirstShown + Panel.ShownCount)
                ScrollBar.Value = Math.Min(ScrollBar.Maximum, index - Panel.ShownCount + 1);
        }

        private void OnActiveItemChanged(object item)
        {
            if (ActiveCell?.Row.Data == item)
                return;
            Row row = item == null ? null : Rows.FirstOrDefault(candidate => candidate.Data == item);
            ActiveCell = row?.Cells.FirstOrDefault();
        }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldNotifying)
                CollectionChangedEventManager.RemoveHandler(oldNotifying, OnItemsChanged);
            if (newItems is INotifyCollectionChanged newNotifying)
                CollectionChangedEventManager.AddHandler(newNotifying, OnItemsChanged);
            if (AutoGenerateColumns && Columns.Count == 0)
                GenerateColumns(newItems);
            RefreshRows();
            OnColumnLayoutAssigned(new ColumnLayoutAssignedEventArgs());
        }

        private void GenerateColumns(IEnumerable items)
        {
            object first = items?.Cast<object>().FirstOrDefault();
            if (first == null)
                return;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>().Where(property => property.IsBrowsable))
                Columns.Add(new TextColumn { Key = property.Name });
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshRows();
        }

        private void RefreshRows()
        {
            List<Row> gone = RowsManager.Reset(ItemsSource);
            if (ActiveCell != null && gone.Contains(ActiveCell.Row))
                ActiveCell = null;
            foreach (Row row in gone.Where(row => row.IsSelected))
                SelectionSettings.SelectedRows.Remove(row);
            Panel.ResetRows(false);
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ColumnBase column in e.NewItems?.Cast<ColumnBase>() ?? Enumerable.Empty<ColumnBase>())
                column.Grid = this;
            foreach (ColumnBase column in e.OldItems?.Cast<ColumnBase>() ?? Enumerable.Empty<ColumnBase>())
            {
                if (column.Grid == this && !Columns.Contains(column))
                    column.Grid = null;
                if (column is Column sorted)
                    _sortColumns.Remove(sorted);
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
                _sortColumns.RemoveAll(column => !Columns.Contains(column));
            InvalidateRows();
        }

        /// <summary>Orders values of one comparable type by their order, and any others by their text.</summary>
        private sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                    return x == null ? (y == null ? 0 : -1) : 1;
                if (x.GetType() == y.GetType() && x is IComparable comparable)
                    return comparable.CompareTo(y);
                return string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
            }
        }
    }
}
