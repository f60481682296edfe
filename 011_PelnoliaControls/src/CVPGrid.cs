using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Pelnolia.Controls.Extensions;
using Pelnolia.Controls.Implementations;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Interaction logic for PELNOLIA Grid Control
    /// </summary>
    public class CVPGrid : XamGrid
    {
        // Constants
        private const string ChangedImgSource = "#changed_img_source";
        /// <summary>
        /// Application resource keys read once in the constructor; when Application.Current is null
        /// or a key is not found, the row selector and add-new-row styles stay as they were.
        /// </summary>
        private const string DefaultRowSelectorStyle = "PELNOLIA_RowSelectorWithImageStyle";
        private const string AddRowStyle = "PELNOLIA_GridAddRowStyling";

        // Events
        public static readonly RoutedEvent InitializeRowEvent =
            EventManager.RegisterRoutedEvent(nameof(InitializeRow), RoutingStrategy.Bubble, typeof(Row), typeof(CVPGrid));

        /// <summary>
        /// Handlers receive a VPGridCancellableEventArgs&lt;Row&gt; as Source and may set its
        /// Cancel flag. OnRowDeleting reads the flag back right after RaiseEvent returns, so a
        /// handler must set it synchronously.
        /// </summary>
        public static readonly RoutedEvent RowDeletingEvent = EventManager.RegisterRoutedEvent(
            nameof(RowDeleting), RoutingStrategy.Bubble, typeof(VPGridCancellableEventArgs<Row>), typeof(CVPGrid));

        public static readonly RoutedEvent RowDeletedEvent = EventManager.RegisterRoutedEvent(
            nameof(RowDeleted), RoutingStrategy.Bubble, typeof(Row), typeof(CVPGrid));

        /// <summary>
        /// Same cancel contract as RowDeletingEvent; OnRowAdding returns whatever Cancel value the
        /// handlers left.
        /// </summary>
        public static readonly RoutedEvent RowAddingEvent = EventManager.RegisterRoutedEvent(
            nameof(RowAdding), RoutingStrategy.Bubble, typeof(VPGridCancellableEventArgs<Row>), typeof(CVPGrid));

        public static readonly RoutedEvent RowAddedEvent = EventManager.RegisterRoutedEvent(
            nameof(RowAdded), RoutingStrategy.Bubble, typeof(Row), typeof(CVPGrid));

        /// <summary>
        /// Source is a VPGridActionEventArgs&lt;Row&gt; carrying the InvokeAction that caused the
        /// selection; a Cancel set by a handler only affects SelectRow's return value.
        /// </summary>
        public static readonly RoutedEvent RowSelectEvent = EventManager.RegisterRoutedEvent(
            nameof(RowSelect), RoutingStrategy.Bubble, typeof(VPGridActionEventArgs<Row>), typeof(CVPGrid));

        public static readonly RoutedEvent RowExpansionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(RowExpansionChanged), RoutingStrategy.Bubble, typeof(ExpandableRowBase), typeof(CVPGrid));

        public static readonly RoutedEvent CellChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(CellChanged), RoutingStrategy.Bubble, typeof(ActiveCellChangingEventArgs), typeof(CVPGrid));

        public static readonly RoutedEvent CellDoubleClickedEvent = EventManager.RegisterRoutedEvent(
            nameof(CellDoubleClicked), RoutingStrategy.Bubble, typeof(CellClickedEventArgs), typeof(CVPGrid));

        public static readonly RoutedEvent ColumnLayoutAssignedEvent = EventManager.RegisterRoutedEvent(
            nameof(ColumnLayoutAssigned), RoutingStrategy.Bubble, typeof(ColumnLayoutAssignedEventArgs), typeof(CVPGrid));

        public static readonly RoutedEvent ColumnsResizedEvent = EventManager.RegisterRoutedEvent(
            nameof(ColumnsResized), RoutingStrategy.Bubble, typeof(Collection<Column>), typeof(CVPGrid));

        public static readonly RoutedEvent ColumnVisibleChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ColumnVisibleChanged), RoutingStrategy.Bubble, typeof(ColumnBase), typeof(CVPGrid));

        public static readonly RoutedEvent RowStartEditModeEvent = EventManager.RegisterRoutedEvent(
            nameof(RowStartEditMode), RoutingStrategy.Bubble, typeof(Row), typeof(CVPGrid));

        public static readonly RoutedEvent ColumnSortedEvent = EventManager.RegisterRoutedEvent(
            nameof(ColumnSorted), RoutingStrategy.Bubble, typeof(Column), typeof(CVPGrid));

        public static readonly RoutedEvent RowExitEditModeEvent = EventManager.RegisterRoutedEvent(
            nameof(RowExitEditMode), RoutingStrategy.Bubble, typeof(Row), typeof(CVPGrid));

        /// <summary>
        /// Raised from OnRowExitingEditMode with a VPGridRowExitEditingEventArgs as Source; its
        /// Cancel flag becomes part of that method's return value.
        /// </summary>
        public static readonly RoutedEvent RowExitingEditModeEvent = EventManager.RegisterRoutedEvent(
            nameof(RowExitingEditMode), RoutingStrategy.Bubble, typeof(Cell), typeof(CVPGrid));

        /// <summary>
        /// Registered under the name ColumnDropped and exposed through the ColumnDropped CLR event,
        /// although the field is named ColumnMovedEvent; it fires from OnColumnDropped on every
        /// drop.
        /// </summary>
        public static readonly RoutedEvent ColumnMovedEvent = EventManager.RegisterRoutedEvent(
            nameof(ColumnDropped), RoutingStrategy.Bubble, typeof(Column), typeof(CVPGrid));

        // The routed events above carry their data as the Source of the RoutedEventArgs.
        public event RoutedEventHandler InitializeRow { add => AddHandler(InitializeRowEvent, value); remove => RemoveHandler(InitializeRowEvent, value); }
        public event RoutedEventHandler RowDeleting { add => AddHandler(RowDeletingEvent, value); remove => RemoveHandler(RowDeletingEvent, value); }
        public event RoutedEventHandler RowDeleted { add => AddHandler(RowDeletedEvent, value); remove => RemoveHandler(RowDeletedEvent, value); }
        public event RoutedEventHandler RowAdding { add => AddHandler(RowAddingEvent, value); remove => RemoveHandler(RowAddingEvent, value); }
        public event RoutedEventHandler RowAdded { add => AddHandler(RowAddedEvent, value); remove => RemoveHandler(RowAddedEvent, value); }
        public event RoutedEventHandler RowSelect { add => AddHandler(RowSelectEvent, value); remove => RemoveHandler(RowSelectEvent, value); }
        public event RoutedEventHandler RowExpansionChanged { add => AddHandler(RowExpansionChangedEvent, value); remove => RemoveHandler(RowExpansionChangedEvent, value); }
        public event RoutedEventHandler CellChanged { add => AddHandler(CellChangedEvent, value); remove => RemoveHandler(CellChangedEvent, value); }
        public event RoutedEventHandler CellDoubleClicked { add => AddHandler(CellDoubleClickedEvent, value); remove => RemoveHandler(CellDoubleClickedEvent, value); }
        public event RoutedEventHandler ColumnLayoutAssigned { add => AddHandler(ColumnLayoutAssignedEvent, value); remove => RemoveHandler(ColumnLayoutAssignedEvent, value); }
        public event RoutedEventHandler ColumnsResized { add => AddHandler(ColumnsResizedEvent, value); remove => RemoveHandler(ColumnsResizedEvent, value); }
        public event RoutedEventHandler ColumnVisibleChanged { add => AddHandler(ColumnVisibleChangedEvent, value); remove => RemoveHandler(ColumnVisibleChangedEvent, value); }
        public event RoutedEventHandler RowStartEditMode { add => AddHandler(RowStartEditModeEvent, value); remove => RemoveHandler(RowStartEditModeEvent, value); }
        public event RoutedEventHandler ColumnSorted { add => AddHandler(ColumnSortedEvent, value); remove => RemoveHandler(ColumnSortedEvent, value); }
        public event RoutedEventHandler RowExitEditMode { add => AddHandler(RowExitEditModeEvent, value); remove => RemoveHandler(RowExitEditModeEvent, value); }
        public event RoutedEventHandler RowExitingEditMode { add => AddHandler(RowExitingEditModeEvent, value); remove => RemoveHandler(RowExitingEditModeEvent, value); }
        public event RoutedEventHandler ColumnDropped { add => AddHandler(ColumnMovedEvent, value); remove => RemoveHandler(ColumnMovedEvent, value); }

        /// <summary>
        /// Routed command bound in the constructor. Its CanExecute and Executed handlers both
        /// forward to GridActionCommandBinding after parsing the command parameter, so without that
        /// binding the command is never executable.
        /// </summary>
        public static RoutedUICommand GridActionCommand { get; } = new RoutedUICommand("Route extern commands", "RoutedGridActionCommand", typeof(CVPGrid));

        // Dependency Properties
        public static readonly DependencyProperty AddRowPositionProperty = DependencyProperty.Register(
            nameof(AddRowPosition), typeof(AddNewRowLocation), typeof(CVPGrid),
            new FrameworkPropertyMetadata(AddNewRowLocation.None, OnDpAddRowPositionChanged));

        /// <summary>
        /// Default None. The changed callback runs only on an actual value change, so the
        /// constructor's own AddNewRowSettings stay in force until the property is set to some
        /// other location.
        /// </summary>
        public AddNewRowLocation AddRowPosition
        {
            get => (AddNewRowLocation)GetValue(AddRowPositionProperty);
            set => SetValue(AddRowPositionProperty, value);
        }

        /// <summary>
        /// Sets the row location and re-applies the editing flags the constructor uses: Enter and
        /// F2 start editing, mouse actions do not, and activating a cell in the add-new row enters
        /// edit mode.
        /// </summary>
        private static void OnDpAddRowPositionChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;

            var newValue = (AddNewRowLocation)e.NewValue;
            vpGrid.AddNewRowSettings.AllowAddNewRow = newValue;
            vpGrid.AddNewRowSettings.IsEnterKeyEditingEnabled = true;
            vpGrid.AddNewRowSettings.IsF2EditingEnabled = true;
            vpGrid.AddNewRowSettings.IsMouseActionEditingEnabled = MouseEditingAction.None;
            vpGrid.AddNewRowSettings.IsOnCellActiveEditingEnabled = true;
        }

        public static readonly DependencyProperty SelectorImageProperty = DependencyProperty.Register(
            nameof(SelectorImage), typeof(ImageSource), typeof(CVPGrid),
            new FrameworkPropertyMetadata(null, OnDpSelectorImageChanged));

        public ImageSource SelectorImage
        {
            get => (ImageSource)GetValue(SelectorImageProperty);
            set => SetValue(SelectorImageProperty, value);
        }

        /// <summary>
        /// The only effect of a new selector image, including null, is to switch off the row
        /// numbering that the constructor turns on.
        /// </summary>
        private static void OnDpSelectorImageChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;

            vpGrid.RowSelectorSettings.EnableRowNumbering = false;
        }

        public static readonly DependencyProperty EditingImageProperty = DependencyProperty.Register(
            nameof(EditingImage), typeof(ImageSource), typeof(CVPGrid),
            new FrameworkPropertyMetadata(null, OnDpEditingImageChanged));

        public ImageSource EditingImage
        {
            get => (ImageSource)GetValue(EditingImageProperty);
            set => SetValue(EditingImageProperty, value);
        }

        /// <summary>
        /// As with SelectorImage, assigning this image only switches off row numbering here.
        /// </summary>
        private static void OnDpEditingImageChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;

            vpGrid.RowSelectorSettings.EnableRowNumbering = false;
        }

        public static readonly DependencyProperty ChangedImageProperty = DependencyProperty.Register(
            nameof(ChangedImage), typeof(ImageSource), typeof(CVPGrid),
            new FrameworkPropertyMetadata(null, OnDpChangedImageChanged));

        public ImageSource ChangedImage
        {
            get => (ImageSource)GetValue(ChangedImageProperty);
            set => SetValue(ChangedImageProperty, value);
        }

        private static void OnDpChangedImageChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;

            // The changed-image resource is removed if it exists, and the new image is then added.
            // Each change therefore replaces the resource. A null new value leaves the resource
            // removed.
            var tmpObj = vpGrid.TryFindResource(ChangedImgSource) as BitmapImage;
            if (tmpObj != null)
            {
                vpGrid.Resources.Remove(ChangedImgSource);
            }
            // The value's string form goes to the Uri constructor, so it must be an absolute URI
            // string. Uri(string) throws UriFormatException for a relative one, and the resource
            // then stays removed because removal already happened.
            if (e.NewValue != null)
                vpGrid.Resources.Add(ChangedImgSource, new BitmapImage(new Uri(e.NewValue.ToString())));
        }

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            nameof(SelectionMode), typeof(CellSelectionAction), typeof(CVPGrid),
            new FrameworkPropertyMetadata(CellSelectionAction.SelectRow, OnDpSelectionModeChanged));

        /// <summary>
        /// Forwarded to SelectionSettings.CellClickAction. The default SelectRow is never pushed
        /// there, because the callback runs only when the value changes.
        /// </summary>
        public CellSelectionAction SelectionMode
        {
            get => (CellSelectionAction)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        private static void OnDpSelectionModeChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;

            vpGrid.SelectionSettings.CellClickAction = (CellSelectionAction)e.NewValue;
        }

        public static readonly DependencyProperty EditingModeProperty = DependencyProperty.Register(
            nameof(EditingMode), typeof(EditingType), typeof(CVPGrid),
            new FrameworkPropertyMetadata(EditingType.None, OnDpEditingModeChanged));

        public EditingType EditingMode
        {
            get => (EditingType)GetValue(EditingModeProperty);
            set => SetValue(EditingModeProperty, value);
        }

        private static void OnDpEditingModeChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;

            // AllowEditing is assigned first for every value; the switch then sets only the mouse
            // action. Hover gives single-click editing, Cell and Row turn mouse-started editing
            // off, and any other value, such as None, keeps the previous mouse action.
            vpGrid.EditingSettings.AllowEditing = (EditingType)e.NewValue;
            switch ((EditingType)e.NewValue)
            {
                case EditingType.Cell:
                    vpGrid.EditingSettings.IsMouseActionEditingEnabled = MouseEditingAction.None;
                    break;

                case EditingType.Row:
                    vpGrid.EditingSettings.IsMouseActionEditingEnabled = MouseEditingAction.None;
                    break;
                case EditingType.Hover:
                    vpGrid.EditingSettings.IsMouseActionEditingEnabled = MouseEditingAction.SingleClick;
                    break;
                default:
                    return;
            }
        }

        public static readonly DependencyProperty SortingModeProperty = DependencyProperty.Register(
            nameof(SortingMode), typeof(SortDirection), typeof(CVPGrid),
            new FrameworkPropertyMetadata(SortDirection.None, OnDpSortingModeChanged));

        /// <summary>
        /// Sets only the direction a column's first sort click uses. The default None never reaches
        /// the callback, so the constructor's Ascending holds until this property is set.
        /// </summary>
        public SortDirection SortingMode
        {
            get => (SortDirection)GetValue(SortingModeProperty);
            set => SetValue(SortingModeProperty, value);
        }

        private static void OnDpSortingModeChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;

            vpGrid.SortingSettings.FirstSortDirection = (SortDirection)e.NewValue;
        }

        public static readonly DependencyProperty RowSelectorStyleProperty = DependencyProperty.Register(
            nameof(RowSelectorStyle), typeof(Style), typeof(CVPGrid),
            new FrameworkPropertyMetadata(null, OnDpRowSelectorStyleChanged));

        public Style RowSelectorStyle
        {
            get => (Style)GetValue(RowSelectorStyleProperty);
            set => SetValue(RowSelectorStyleProperty, value);
        }

        private static void OnDpRowSelectorStyleChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid grid)) return;
            // A null or non-Style value returns early, so clearing the property leaves the last
            // assigned style on RowSelectorSettings.
            if (!(e.NewValue is Style newValue)) return;

            grid.RowSelectorSettings.Style = newValue;
        }

        public static readonly DependencyProperty ColumnsSourceProperty = DependencyProperty.Register(
            nameof(ColumnsSource), typeof(ColumnBaseCollection), typeof(CVPGrid),
            new FrameworkPropertyMetadata(null, OnDpColumnsSourceChanged));

        public ColumnBaseCollection ColumnsSource
        {
            get => (ColumnBaseCollection)GetValue(ColumnsSourceProperty);
            set => SetValue(ColumnsSourceProperty, value);
        }

        private static void OnDpColumnsSourceChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is CVPGrid vpGrid)) return;
            if (e.NewValue == null && e.OldValue == null) return;

            // When the new value is null, the previous collection is used, so clearing the
            // property rebuilds the grid from the old columns instead of emptying it. Example:
            // switching from collection A to null clears Columns and adds A's columns again.
            ColumnBaseCollection columnsSource = e.NewValue != null
                ? (ColumnBaseCollection)e.NewValue
                : (ColumnBaseCollection)e.OldValue;

            // Columns is emptied before the copy, so the grid ends up with exactly the source's
            // columns, in the source's order.
            if (vpGrid.Columns.Count != 0)
                vpGrid.Columns.Clear();

            foreach (var col in columnsSource)
            {
                vpGrid.Columns.Add(col);
            }
            // Any assignment turns column resizing off, overriding the Immediate resizing set in
            // the constructor.
            vpGrid.ColumnResizingSettings.AllowColumnResizing = ColumnResizingType.Disabled;
        }

        public static readonly DependencyProperty GridActionCommandBindingProperty = DependencyProperty.Register(
            nameof(GridActionCommandBinding), typeof(VPDelegateCommand<VPGridActionCommandEventArgs>),
            typeof(CVPGrid));

        /// <summary>
        /// Receives every grid action: routed GridActionCommand invocations, right-click selection
        /// as Select, and context-menu opening as ContextMenuOpening. Each is wrapped in
        /// VPGridActionCommandEventArgs with the triggering object as OriginalSource.
        /// </summary>
        public VPDelegateCommand<VPGridActionCommandEventArgs> GridActionCommandBinding
        {
            get => (VPDelegateCommand<VPGridActionCommandEventArgs>)GetValue(GridActionCommandBindingProperty);
            set => SetValue(GridActionCommandBindingProperty, value);
        }

        public static readonly DependencyProperty GridScrollCommandBindingProperty = DependencyProperty.Register(
            nameof(GridScrollCommandBinding), typeof(VPDelegateCommand<VPGridScrollCommandEventArgs>),
            typeof(CVPGrid));

        /// <summary>
        /// Notified with a SmallIncrement ScrollEventArgs after the visible-row list is rebuilt.
        /// Whether it is non-null also decides whether the scroll-bar handler gets attached at all.
        /// </summary>
        public VPDelegateCommand<VPGridScrollCommandEventArgs> GridScrollCommandBinding
        {
            get => (VPDelegateCommand<VPGridScrollCommandEventArgs>)GetValue(GridScrollCommandBindingProperty);
            set => SetValue(GridScrollCommandBindingProperty, value);
        }

        public static readonly DependencyProperty ContextMenuOpenModeProperty = DependencyProperty.Register(
            nameof(ContextMenuOpenMode), typeof(EVPContextMenuOpenMode), typeof(CVPGrid),
            new PropertyMetadata(EVPContextMenuOpenMode.ScopeByRow));

        /// <summary>
        /// GridContextMenuOpening consults this only when the pointer is over neither a cell
        /// control nor a top-level row. ScopeByRow then treats the spot as a data row, so the menu
        /// is allowed; other modes treat it as a header, so the menu is suppressed.
        /// </summary>
        public EVPContextMenuOpenMode ContextMenuOpenMode
        {
            get => (EVPContextMenuOpenMode)GetValue(ContextMenuOpenModeProperty);
            set => SetValue(ContextMenuOpenModeProperty, value);
        }

        /// <summary>
        /// Set to the key of every KeyDown that reaches OnKeyDown, before any focus checks, and
        /// kept until the next key.
        /// </summary>
        public Key LastKeyAction { get; private set; }

        /// <summary>
        /// Keys are positions in the flattened list built by InitVisibleRowList, not Row.Index
        /// values. The field must be non-null before InitVisibleRowList runs; the constructor
        /// assigns an empty dictionary.
        /// </summary>
        private Dictionary<int, Row> _visibleRows;

        public Dictionary<int, Row> VisibleRows
        {
            get
            {
                if (_visibleRows == null)
                    _visibleRows = new Dictionary<int, Row>();

                // Built lazily, only when the list is empty and rows exist. Without a scroll bar
                // it assumes 50 rows from the top, and InitVisibleRowList adds five more, giving
                // up to 55 entries. Reading VerticalScrollBar here can also attach the scroll
                // handler.
                if (_visibleRows.Count == 0 && Rows != null && Rows.Count > 0)
                {
                    int count = 50;
                    int position = 0;

                    if (VerticalScrollBar != null)
                    {
                        // The casts truncate fractional values; for example, a scroll value of
                        // 12.9 starts the list at position 12.
                        count = (int)VerticalScrollBar.ViewportSize;
                        position = (int)VerticalScrollBar.Value;
                    }

                    InitVisibleRowList(count, position);
                }
                return _visibleRows;
            }
            private set => _visibleRows = value;
        }

        /// <summary>
        /// Forces a rebuild with the same defaults and scroll-bar inputs as the VisibleRows getter,
        /// even when the list is not empty.
        /// </summary>
        public void UpdateVisibleRows()
        {
            int count = 50;
            int position = 0;

            if (VerticalScrollBar != null)
            {
                count = (int)VerticalScrollBar.ViewportSize;
                position = (int)VerticalScrollBar.Value;
            }

            InitVisibleRowList(count, position);
        }

        /// <summary>
        /// Guards the one-time subscription below, so later reads never add a second ValueChanged
        /// handler. While the base scroll bar or GridScrollCommandBinding is still null, each read
        /// tries the subscription again.
        /// </summary>
        private bool _isScrollEventMapped;
        protected sealed override ScrollBar VerticalScrollBar
        {
            get
            {
                if (!_isScrollEventMapped && base.VerticalScrollBar != null && GridScrollCommandBinding != null)
                {
                    _isScrollEventMapped = true;
                    base.VerticalScrollBar.ValueChanged += (sender, args) =>
                    {
                        try
                        {
                            // Falls back to a height of 28 when RowHeight's value is NaN. Example:
                            // a track height of 300 and a row height of 28 give 10.7, truncated to
                            // 10, plus 1 = 11 rows from the truncated new scroll value.
                            double height = RowHeight.Value;
                            if (double.IsNaN(height))
                                height = 28d;

                            int count = (int)(VerticalScrollBar.Track.ActualHeight / height) + 1;
                            int row = (int)args.NewValue;

                            InitVisibleRowList(count, row);

                            // The command receives the untruncated new value. Any exception in
                            // this handler, including one from the command, is swallowed, so
                            // scrolling itself continues.
                            GridScrollCommandBinding?.Execute(new VPGridScrollCommandEventArgs(this,
                                new ScrollEventArgs(ScrollEventType.SmallIncrement, args.NewValue)));
                        }
                        catch (Exception) { /* ignored */ }
                    };
                }
                return base.VerticalScrollBar;
            }
        }

        /// <summary>
        /// These settings are the baseline that the dependency-property callbacks later change.
        /// Those callbacks fire only on value changes, so these values hold while the properties
        /// keep their defaults.
        /// </summary>
        public CVPGrid()
        {
            // Connects GridActionCommand, when raised on or inside this grid, to the two private
            // handlers that forward it to GridActionCommandBinding.
            var binding = new CommandBinding(GridActionCommand, GridActionCommandExecuted, GridActionCommandCanExecute);
            CommandBindings.Add(binding);

            if (Application.Current != null)
            {
                var tmpObj = Application.Current.TryFindResource(DefaultRowSelectorStyle);
                if (tmpObj != null)
                    RowSelectorSettings.Style = (Style)tmpObj;
            }

            // Standard configuration
            ColumnWidth = ColumnWidth.Star;
            // With auto-generation off, columns come only from markup, code or ColumnsSource.
            AutoGenerateColumns = false;

            // Selection
            SelectionSettings.CellSelection = SelectionType.Single;
            SelectionSettings.ColumnSelection = SelectionType.Single;
            SelectionSettings.RowSelection = SelectionType.Single;

            // Editing
            EditingSettings.AllowEditing = EditingType.None;
            // Single-click mouse editing is configured here, but AllowEditing None keeps editing
            // off until EditingMode is set.
            EditingSettings.IsMouseActionEditingEnabled = MouseEditingAction.SingleClick;
            EditingSettings.IsEnterKeyEditingEnabled = true;
            EditingSettings.IsF2EditingEnabled = true;
            EditingSettings.IsOnCellActiveEditingEnabled = false;

            // Sorting
            SortingSettings.AllowSorting = true;
            SortingSettings.AllowMultipleColumnSorting = true;
            SortingSettings.ShowSortIndicator = true;
            SortingSettings.FirstSortDirection = SortDirection.Ascending;

            // Row Selector
            RowSelectorSettings.EnableRowNumbering = true;
            RowSelectorSettings.Visibility = Visibility.Visible;

            // Column Resizing
            ColumnResizingSettings.AllowCellAreaResizing = false;
            // Resizing is immediate here, but any assignment of ColumnsSource disables it.
            ColumnResizingSettings.AllowColumnResizing = ColumnResizingType.Immediate;
            ColumnResizingSettings.AllowDoubleClickToSize = true;
            ColumnResizingSettings.AllowMultipleColumnResize = true;

            if (Application.Current != null)
            {
                var tmpObj = Application.Current.TryFindResource(AddRowStyle);
                if (tmpObj != null)
                    AddNewRowSettings.Style = (Style)tmpObj;
            }

            AddNewRowSettings.AllowAddNewRow = AddNewRowLocation.None;
            AddNewRowSettings.IsEnterKeyEditingEnabled = true;
            AddNewRowSettings.IsF2EditingEnabled = true;
            AddNewRowSettings.IsMouseActionEditingEnabled = MouseEditingAction.None;
            AddNewRowSettings.IsOnCellActiveEditingEnabled = true;

            SizeChanged += OnSizeChanged;
            VisibleRows = new Dictionary<int, Row>();

            // These instance handlers run after the class-level overrides OnMouseRightButtonDown
            // and OnContextMenuOpening for the same event. They are added without
            // handledEventsToo, so GridMouseRightButtonDown is skipped when the Select command has
            // already marked the event handled.
            MouseRightButtonDown += GridMouseRightButtonDown;
            ContextMenuOpening += GridContextMenuOpening;
        }

        /// <summary>
        /// Acts only when a scroll bar exists, and any exception is swallowed. On a real height
        /// change, if the scroll bar sits at its end, the list is rebuilt over all rows from 0 and
        /// the command is told the offset is 0; the value is then nudged by 0.1.
        /// </summary>
        protected void OnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            if (VerticalScrollBar != null)
            {
                try
                {
                    // A previous height of 0 marks the first layout; that case skips the nudge and
                    // goes straight to the fit check below.
                    if (args.PreviousSize.Height > 0.0d)
                    {
                        if (!Equals(args.NewSize.Height, args.PreviousSize.Height))
                        {
                            // The test is true when the value is within 0.1 of the maximum.
                            // Example: with Maximum 20, Value 19.95 qualifies (20 < 20.05), but
                            // Value 19.8 does not (20 < 19.9 is false).
                            if (GridScrollCommandBinding != null && VerticalScrollBar.Maximum < (VerticalScrollBar.Value + 0.1d))
                            {
                                InitVisibleRowList(Rows.Count, 0);
                                GridScrollCommandBinding.Execute(new VPGridScrollCommandEventArgs(this,
                                    new ScrollEventArgs(ScrollEventType.SmallIncrement, 0.0d)));
                            }
                            // Moving Value raises ValueChanged when the change is not coerced
                            // away. That runs the handler attached in VerticalScrollBar and
                            // recomputes the visible rows for the new size.
                            base.VerticalScrollBar.Value += 0.1d;
                        }
                    }

                    // When the truncated viewport equals the row count, all rows fit, and the list
                    // is rebuilt over every row from 0. Example: 12 rows with a viewport of 12.4
                    // match, but a viewport of 11.9 does not.
                    if (GridScrollCommandBinding != null &&
                        (int)VerticalScrollBar.ViewportSize == Rows.Count)
                    {
                        InitVisibleRowList(Rows.Count, 0);
                        GridScrollCommandBinding.Execute(new VPGridScrollCommandEventArgs(this,
                            new ScrollEventArgs(ScrollEventType.SmallIncrement, 0.0d)));
                    }
                }
                catch (Exception) { /* ignored */ }
            }
        }

        /// <summary>
        /// Flattens one level of grouping: each top-level GroupByRow is replaced by its child rows,
        /// appended at the end. Grouped children therefore follow the ungrouped rows, and nested
        /// GroupByRows among the children stay in the list. Positions from topRow up to, but not
        /// including, topRow + visibleRowCount + 5 are kept, capped by the list length. Example:
        /// with 40 rows and a count of 11, top 10 gives keys 10 to 25, and top 30 gives keys 30 to
        /// 39.
        /// </summary>
        private void InitVisibleRowList(int visibleRowCount, int topRow)
        {
            _visibleRows.Clear();
            var flatRows = Rows.ToList();
            // The group rows are snapshotted with ToList, so flatRows can be changed inside the
            // loop without breaking the enumeration.
            foreach (var row in flatRows.OfType<GroupByRow>().ToList())
            {
                flatRows.AddRange(row.Rows);
                flatRows.Remove(row);
            }

            for (var i = topRow; i < (topRow + visibleRowCount + 5) && i < flatRows.Count; i++)
            {
                _visibleRows.Add(i, flatRows[i]);
            }
        }

        /// <summary>
        /// Deletes the first row that FindActualRow matches, searching from the top-level rows;
        /// nothing happens when no row matches.
        /// </summary>
        public void FirstSelectedRowDelete(bool onlyActiveRow)
        {
            var rowToDelete = FindActualRow(Rows, onlyActiveRow);
            rowToDelete?.Delete();
        }

        /// <summary>
        /// Depth-first search in row order. Operator precedence makes the test IsSelected ||
        /// (IsActive &amp;&amp; onlyActiveRow), so a selected row always matches and an active one
        /// only when the flag is true. GroupByRows are searched through their Rows, and other rows
        /// with children only through their first child band. Any exception is reported to
        /// VPDebugProvider.Fail, and null is returned.
        /// </summary>
        public static Row FindActualRow(IEnumerable<Row> rows, bool onlyActiveRow)
        {
            try
            {
                foreach (var row in rows)
                {
                    if (row.IsSelected || row.IsActive && onlyActiveRow)
                        return row;

                    if (row.HasChildren)
                    {
                        if (row is GroupByRow groupByRow)
                        {
                            var childRow = FindActualRow(groupByRow.Rows, onlyActiveRow);
                            if (childRow != null)
                                return childRow;
                        }
                        else
                        {
                            var childRow = FindActualRow(row.ChildBands[0].Rows, onlyActiveRow);
                            if (childRow != null)
                                return childRow;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                VPDebugProvider.Fail(e.Message);
            }

            return null;
        }

        public void ResetRows(bool releaseCellsPanels)
        {
            Panel.ResetRows(releaseCellsPanels);
        }

        /// <summary>
        /// Always marks the event handled, and reports false when no binding is set. A null
        /// parameter, or one whose string form does not parse as an EVPGridActionCommands name or
        /// number, becomes None. Example: "Select" yields Select, while "foo" yields None.
        /// </summary>
        private void GridActionCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (GridActionCommandBinding != null)
            {
                EVPGridActionCommands cmd;
                if (e.Parameter == null || !Enum.TryParse(e.Parameter.ToString(), out cmd))
                    cmd = EVPGridActionCommands.None;

                var args = new VPGridActionCommandEventArgs(this, cmd)
                {
                    OriginalSource = e.Parameter
                };
                e.CanExecute = GridActionCommandBinding.CanExecute(args);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Parses the parameter the same way as the CanExecute handler and hands the result to the
        /// binding; this handler does not mark the event handled.
        /// </summary>
        private void GridActionCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (GridActionCommandBinding == null)
                return;

            EVPGridActionCommands cmd;
            if (e.Parameter == null || !Enum.TryParse(e.Parameter.ToString(), out cmd))
                cmd = EVPGridActionCommands.None;

            var args = new VPGridActionCommandEventArgs(this, cmd)
            {
                OriginalSource = e.Parameter
            };

            GridActionCommandBinding.Execute(args);
        }

        /// <summary>
        /// Raises the routed event with the library's event args as Source, then runs the base
        /// processing; the next two overrides follow the same order.
        /// </summary>
        protected override void OnColumnLayoutAssigned(ColumnLayoutAssignedEventArgs layoutAssigned)
        {
            RaiseEvent(new RoutedEventArgs(ColumnLayoutAssignedEvent, layoutAssigned));
            base.OnColumnLayoutAssigned(layoutAssigned);
        }

        protected override void OnColumnResized(Collection<Column> columns)
        {
            RaiseEvent(new RoutedEventArgs(ColumnsResizedEvent, columns));
            base.OnColumnResized(columns);
        }

        protected override void OnColumnVisibilityChanged(ColumnVisibilityChangedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ColumnVisibleChangedEvent, e.Column));
            base.OnColumnVisibilityChanged(e);
        }

        protected override void OnInitializeRow(Row row)
        {
            RaiseEvent(new RoutedEventArgs(InitializeRowEvent, row));
        }

        /// <summary>
        /// Handlers get one chance to set Cancel. After that, the returned flag is true for any row
        /// that is not selected, whatever the handlers did.
        /// </summary>
        protected override bool OnRowDeleting(Row row)
        {
            var args = new VPGridCancellableEventArgs<Row>(row) { Cancel = false };
            RaiseEvent(new RoutedEventArgs(RowDeletingEvent, args));
            if (!row.IsSelected)
                args.Cancel = true;

            return args.Cancel;
        }

        protected override void OnRowDeleted(Row row)
        {
            RaiseEvent(new RoutedEventArgs(RowDeletedEvent, row));
        }

        /// <summary>
        /// Unlike deleting, there is no selection rule: the result is exactly what the handlers
        /// left in Cancel, false by default. The index is not passed to handlers.
        /// </summary>
        protected override bool OnRowAdding(Row row, int index)
        {
            var args = new VPGridCancellableEventArgs<Row>(row) { Cancel = false };
            RaiseEvent(new RoutedEventArgs(RowAddingEvent, args));
            return args.Cancel;
        }

        protected override void OnRowAdded(Row row)
        {
            RaiseEvent(new RoutedEventArgs(RowAddedEvent, row));
        }

        /// <summary>
        /// The event is raised first, then the base selection runs in every case. The result is
        /// true if the base returns true or if a handler set Cancel.
        /// </summary>
        protected override bool SelectRow(Row row, InvokeAction action)
        {
            var args = new VPGridActionEventArgs<Row>(row) { Cancel = false, GridAction = action };

            var newEventArgs = new RoutedEventArgs(RowSelectEvent, args);
            RaiseEvent(newEventArgs);
            return base.SelectRow(row, action) || args.Cancel;
        }

        protected override void OnRowEnteredEditMode(Row row)
        {
            RaiseEvent(new RoutedEventArgs(RowStartEditModeEvent, row));
        }

        /// <summary>
        /// Passes the active cell (null when it is not a Cell), the original values and !cancel to
        /// the event args; newCellValues goes only to the base. The result is true when a handler
        /// set Cancel or the base returns true. Any exception is logged and true is returned.
        /// </summary>
        protected override bool OnRowExitingEditMode(Row row, Dictionary<string, object> originalCellValues, Dictionary<string, object> newCellValues, bool cancel)
        {
            try
            {
                var args = new VPGridRowExitEditingEventArgs(ActiveCell as Cell, originalCellValues, !cancel);
                RaiseEvent(new RoutedEventArgs(RowExitingEditModeEvent, args));
                return args.Cancel || base.OnRowExitingEditMode(row, originalCellValues, newCellValues, cancel);
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
            return true;
        }

        protected override void OnRowExitedEditMode(Row row)
        {
            RaiseEvent(new RoutedEventArgs(RowExitEditModeEvent, row));
        }

        protected override void OnActiveCellChanging(ActiveCellChangingEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CellChangedEvent, e));
        }

        protected override void OnCellDoubleClicked(Cell cell)
        {
            RaiseEvent(new RoutedEventArgs(CellDoubleClickedEvent, cell));
        }

        protected override void OnColumnSorted(Column sortedColumn, SortDirection sortDirection)
        {
            RaiseEvent(new RoutedEventArgs(ColumnSortedEvent, sortedColumn));
        }

        protected override void OnRowExpansionChanged(ExpandableRowBase row)
        {
            RaiseEvent(new RoutedEventArgs(RowExpansionChangedEvent, row));
            base.OnRowExpansionChanged(row);
        }

        /// <summary>
        /// Runs before the instance handler GridMouseRightButtonDown. It focuses the grid, then
        /// offers a Select action to the binding with the clicked element; if the action is
        /// executable and runs, the event is marked handled. The base method always runs through
        /// finally, even after an exception reported to VPDebugProvider.Fail.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                Focus();
                if (e.OriginalSource != null && GridActionCommandBinding != null)
                {
                    var cmdArgs = new VPGridActionCommandEventArgs(this, EVPGridActionCommands.Select)
                    {
                        OriginalSource = e.OriginalSource
                    };
                    if (GridActionCommandBinding.CanExecute(cmdArgs))
                    {
                        GridActionCommandBinding.Execute(cmdArgs);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception exc)
            {
                VPDebugProvider.Fail(exc.Message);
            }
            finally
            {
                base.OnMouseRightButtonDown(e);
            }
        }

        /// <summary>
        /// Only top-level Rows are scanned for the pointer, so a child-band row under the mouse is
        /// not found here. A row that is not yet selected replaces the whole selection and becomes
        /// the active item. If no active item results, the event is marked handled, which stops
        /// handlers that ignore handled events.
        /// </summary>
        private void GridMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var mouseRow = Rows.FirstOrDefault(r => r.IsMouseOver);

            if (mouseRow != null && !SelectionSettings.SelectedRows.Contains(mouseRow))
            {
                SelectionSettings.SelectedRows.Clear();
                SelectionSettings.SelectedRows.Add(mouseRow);
                ActiveItem = mouseRow.Data;
            }

            if (ActiveItem == null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Follows the same pattern as OnMouseRightButtonDown, with a ContextMenuOpening action.
        /// After the command runs, Handled is set to false, so the menu can still open and
        /// GridContextMenuOpening still receives the event.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            try
            {
                Focus();
                if (e.OriginalSource != null && GridActionCommandBinding != null)
                {
                    var cmdArgs = new VPGridActionCommandEventArgs(this, EVPGridActionCommands.ContextMenuOpening)
                    {
                        OriginalSource = e.OriginalSource
                    };
                    if (GridActionCommandBinding.CanExecute(cmdArgs))
                    {
                        GridActionCommandBinding.Execute(cmdArgs);
                        e.Handled = false;
                    }
                }
            }
            catch (Exception exc)
            {
                VPDebugProvider.Fail(exc.Message);
            }
            finally
            {
                base.OnContextMenuOpening(e);
            }
        }

        /// <summary>
        /// Works out which row type the menu would belong to, then suppresses the menu when
        /// CanOpenContextMenu refuses. The starting HeaderRow stays when the element is in a cell
        /// control whose Row is null, and nothing is set when OriginalSource is not a UIElement.
        /// Examples: right-clicking a data cell gives DataRow, so the menu opens. A spot over no
        /// cell and no top-level row gives DataRow under ScopeByRow, and HeaderRow with no menu
        /// otherwise.
        /// </summary>
        private void GridContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var overRowType = RowType.HeaderRow;
            if (e.OriginalSource is UIElement uiElement)
            {
                var cellControl = uiElement.FindParent<CellControlBase>();
                if (cellControl != null)
                {
                    if (cellControl.Cell?.Row != null)
                    {
                        overRowType = ContextMenuOpenMode == EVPContextMenuOpenMode.ScopeByCell &&
                                      cellControl is CellControl
                            ? cellControl.Cell.Row.RowType
                            : cellControl.Cell.Row.RowType;
                    }
                }
                else
                {
                    var mouseRow = Rows.FirstOrDefault(r => r.IsMouseOver);
                    if (mouseRow != null)
                    {
                        overRowType = mouseRow.RowType;
                    }
                    else
                    {
                        overRowType = ContextMenuOpenMode == EVPContextMenuOpenMode.ScopeByRow
                            ? RowType.DataRow
                            : RowType.HeaderRow;
                    }
                }
                e.Handled = !CanOpenContextMenu(overRowType, cellControl);
            }
        }

        /// <summary>
        /// Override point; by default the menu is allowed for every row type except HeaderRow.
        /// cellControl is null when the click was not inside a cell control.
        /// </summary>
        protected virtual bool CanOpenContextMenu(RowType rowType, CellControlBase cellControl)
        {
            return rowType != RowType.HeaderRow;
        }

        /// <summary>
        /// The key is recorded first. Down on the last row of its row collection pulls focus to the
        /// grid and marks the key handled. Up on the first top-level row does the same.
        /// base.OnKeyDown runs in finally, also after the early return below, and receives the
        /// Handled flag.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                LastKeyAction = e.Key;
                if (e.Key == Key.Down &&
                    IsKeyboardFocusWithin == true &&
                    ActiveCell != null &&
                    ActiveCell.Row.Index >= ActiveCell.Row.Manager.Rows.Count - 1)
                {
                    // Example: with two nested child bands, Down on the last grandchild row
                    // returns early while its grandparent row is not the last in its own
                    // collection, so normal navigation continues. When the grandparent is the
                    // last, focus goes to the grid.
                    if (ActiveCell.Row.Manager.ParentRow?.Manager.ParentRow != null
                        && ActiveCell.Row.Manager.ParentRow.Manager.ParentRow.Index <
                        (ActiveCell.Row.Manager.ParentRow.Manager.ParentRow.Manager.Rows.Count - 1))
                    {
                        return;
                    }
                    Focus();
                    e.Handled = true;
                }
                else if (e.Key == Key.Up &&
                         IsKeyboardFocusWithin == true &&
                         ActiveCell != null &&
                         ActiveCell.Row.Index == 0 &&
                         ActiveCell.Row.Manager.ParentRow == null)
                {
                    Focus();
                    e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                VPDebugProvider.Fail(exc.Message);
            }
            finally
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Raised as the ColumnDropped event with only the column as Source; the drop type and
        /// indexes go only to the base method.
        /// </summary>
        protected override void OnColumnDropped(Column column, DropOperationType type, int newIndex,
            int previousIndex)
        {
            RaiseEvent(new RoutedEventArgs(ColumnMovedEvent, column));
            base.OnColumnDropped(column, type, newIndex, previousIndex);
        }
    }
}
