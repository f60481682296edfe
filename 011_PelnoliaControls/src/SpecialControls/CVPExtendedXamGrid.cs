/*
 * Extends an Infragistics grid with three behaviours: Enter-key row navigation, typing that starts
 * editing, and row drag and drop through a pluggable handler. Enter moves down one row while
 * keeping the column last recorded by clicks or arrow keys, and wraps from the last row to the
 * first or to an add-new row. A typed character that starts edit mode is buffered and replayed
 * into autocomplete editors once they are initialised. Assigning DragDropHandler registers the
 * grid with that handler's provider as both drag source and drop target and creates a one-second
 * timer that expands hovered rows. During a drag, DragDropInfo carries the state shared by
 * DragOver, HandleDrag, the adorner updaters and Drop, and EndDrag, Drop or a handler change
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Pelnolia.Controls.Extensions;
using Pelnolia.Controls.Implementations;
using Pelnolia.Controls.Implementations.DragDrop;
using Pelnolia.VPSystem.VPManagement.DragDropManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Controls.SpecialControls
{
    /// <summary>An extended xam grid with custom keyboard navigation and drag &amp; drop support.</summary>
    public class CVPExtendedXamGrid : CVPGrid, IVPDragSource, IVPDropTarget
    {
        /// <summary>
        /// Column index that Enter navigation reuses in the next row; it is updated on clicks,
        /// mouse presses, arrow keys and after sorting.
        /// </summary>
        private int _focusedCellColumnIndex;
        /// <summary>
        /// Text typed while no cell was editing, kept until OnCellEnteredEditMode replays or
        /// discards it; null means nothing is pending.
        /// </summary>
        private string _textBuffer;
        const string PropertyCategory = "Pelnolia";

        ///<summary>Value indicating whether the active cell should enter edit mode when user input occurs.</summary>
        public static readonly DependencyProperty IsOnCellActiveInputEnabledProperty = DependencyProperty.Register(
            "IsOnCellActiveInputEnabled", typeof (bool), typeof (CVPExtendedXamGrid),
            new FrameworkPropertyMetadata(true)
            );

        ///<summary>The binding command for the column fixed state changed event handler.</summary>
        public static readonly DependencyProperty ColumnFixedStateChangedCommandBindingProperty = DependencyProperty.Register(
            "ColumnFixedStateChangedCommandBinding", typeof(VPDelegateCommand<Column>), typeof(CVPExtendedXamGrid)
            );

        ///<summary>The binding command for the column sorting complete event handler.</summary>
        public static readonly DependencyProperty ColumnSortedChangedCommandBindingProperty = DependencyProperty.Register(
            "ColumnSortedChangedCommandBinding", typeof(VPDelegateCommand<Column>), typeof(CVPExtendedXamGrid)
            );

        ///<summary>The binding command for the column sorting event handler.</summary>
        public static readonly DependencyProperty ColumnSortingChangedCommandBindingProperty = DependencyProperty.Register(
            "ColumnSortingChangedCommandBinding", typeof(VPDelegateCommand<VPGridColumnSortingEventArgs>), typeof(CVPExtendedXamGrid)
        );

        ///<summary>The binding command for the select all rows event handler.</summary>
        public static readonly DependencyProperty SelectAllRowsCommandBindingProperty = DependencyProperty.Register(
            "SelectAllRowsCommandBinding", typeof(VPDelegateCommand<VPGridActionCommandEventArgs>), typeof(CVPExtendedXamGrid)
        );

        /// <inheritdoc cref="IVPDragSource" />
        public static readonly DependencyProperty DragDropHandlerProperty = DependencyProperty.Register("DragDropHandler", typeof(IVPGridDragDropHandler), typeof(CVPExtendedXamGrid), new FrameworkPropertyMetadata(null, OnDragDropHandlerChanged));

        /// <inheritdoc cref="IVPDropTarget" />
        public static readonly DependencyProperty DropIndicatorBrushProperty = DependencyProperty.Register("DropIndicatorBrush", typeof(SolidColorBrush), typeof(CVPExtendedXamGrid), new FrameworkPropertyMetadata(SystemColors.HighlightBrush));
        /// <inheritdoc cref="IVPDragSource" />
        public static readonly DependencyProperty DragIndicatorTemplateProperty = DependencyProperty.Register("DragIndicatorTemplate", typeof(DataTemplate), typeof(CVPExtendedXamGrid), new FrameworkPropertyMetadata(null));
        /// <inheritdoc cref="IVPDragSource" />
        public static readonly DependencyProperty MultilineDragIndicatorTemplateProperty = DependencyProperty.Register("MultilineDragIndicatorTemplate", typeof(DataTemplate), typeof(CVPExtendedXamGrid), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Resets all drag state whenever the handler changes, so no drag info, adorners or timer
        /// from the previous handler survive the switch.
        /// </summary>
        private static void OnDragDropHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback can fire for any dependency object, so the grid instance is obtained by
            // a type test.
            if (d is CVPExtendedXamGrid grid)
            {
                grid.DragDropInfo = null;
                grid.CleanupAdorners();
                // The old timer's Elapsed subscription is removed before disposal so a pending
                // tick cannot call OnExpandRow on the grid.
                if (grid._expandTimer != null)
                {
                    grid._expandTimer.Stop();
                    grid._expandTimer.Elapsed -= grid.OnExpandRow;
                    grid._expandTimer.Dispose();
                }
                // The old provider is unregistered only if it still reports the grid as a drop
                // target.
                if (e.OldValue is IVPGridDragDropHandler old && old.DragDropProvider.GetIsDropTarget(grid))
                {
                    old.DragDropProvider.SetIsDragSource(grid, false);
                    old.DragDropProvider.SetIsDropTarget(grid, false);
                }
                // When the new value is null the grid stays unregistered and no new expand timer
                // is created.
                if (e.NewValue is IVPGridDragDropHandler @new)
                {
                    // Any earlier registration with the new provider is removed first, so the four
                    // registrations below always start from a clean state.
                    if (@new.DragDropProvider.GetIsDropTarget(grid))
                    {
                        @new.DragDropProvider.SetIsDragSource(grid, false);
                        @new.DragDropProvider.SetIsDropTarget(grid, false);
                    }
                    @new.DragDropProvider.SetIsDragSource(grid, true);
                    @new.DragDropProvider.SetIsDropTarget(grid, true);
                    // The grid passes itself as the drag handler and the drop handler, which
                    // routes the provider's callbacks to the explicit IVPDragSource and
                    // IVPDropTarget members below.
                    @new.DragDropProvider.SetDragHandler(grid, grid);
                    @new.DragDropProvider.SetDropHandler(grid, grid);
                    // Hovering for 1000 ms over a collapsed data row with children fires
                    // OnExpandRow, which expands that row.
                    grid._expandTimer = new Timer(1000);
                    grid._expandTimer.Elapsed += grid.OnExpandRow;
                }
            }
        }

        /// <summary>
        /// Per-drag state: the dragged row and count, the payload data, the row under the pointer
        /// and the chosen drop target; it is null when no drag is in progress.
        /// </summary>
        private VPGridDragDropInfo DragDropInfo { get; set; }
        private VPGridDragAdorner DragAdorner { get; set; }
        private VPGridDropAdorner GridDropAdorner { get; set; }

        ///<summary>Gets or sets a value indicating whether the active cell should enter edit mode when user input occurs.</summary>
        [System.ComponentModel.Description("Gets or sets value indicating whether the active cell should enter edit mode when user input occurs.")]
        [System.ComponentModel.Category(PropertyCategory)]
        public bool IsOnCellActiveInputEnabled
        {
            get { return (bool) GetValue(IsOnCellActiveInputEnabledProperty); }
            set { SetValue(IsOnCellActiveInputEnabledProperty, value); }
        }

        ///<summary>Gets or sets the binding command for the column fixed state changed event handler.</summary>
        [System.ComponentModel.Category(PropertyCategory)]
        public VPDelegateCommand<Column> ColumnFixedStateChangedCommandBinding
        {
            get { return (VPDelegateCommand<Column>)GetValue(ColumnFixedStateChangedCommandBindingProperty); }
            set { SetValue(ColumnFixedStateChangedCommandBindingProperty, value); }
        }

        ///<summary>Gets or sets the binding command for the column sorted changed event handler.</summary>
        [System.ComponentModel.Category(PropertyCategory)]
        public VPDelegateCommand<Column> ColumnSortedChangedCommandBinding
        {
            get { return (VPDelegateCommand<Column>)GetValue(ColumnSortedChangedCommandBindingProperty); }
            set { SetValue(ColumnSortedChangedCommandBindingProperty, value); }
        }
        
        ///<summary>Gets or sets the binding command for the column sorting event handler.</summary>
        [System.ComponentModel.Category(PropertyCategory)]
        public VPDelegateCommand<VPGridColumnSortingEventArgs> ColumnSortingChangedCommandBinding
        {
            get { return (VPDelegateCommand<VPGridColumnSortingEventArgs>)GetValue(ColumnSortingChangedCommandBindingProperty); }
            set { SetValue(ColumnSortingChangedCommandBindingProperty, value); }
        }

        ///<summary>Gets or sets the binding command for the select all rows event handler.</summary>
        [System.ComponentModel.Category(PropertyCategory)]
        public VPDelegateCommand<VPGridActionCommandEventArgs> SelectAllRowsCommandBinding
        {
            get { return (VPDelegateCommand<VPGridActionCommandEventArgs>)GetValue(SelectAllRowsCommandBindingProperty); }
            set { SetValue(SelectAllRowsCommandBindingProperty, value); }
        }

        /// <inheritdoc cref="IVPDragSource" />
        [System.ComponentModel.Description("Gets or sets handler for drag & drop operations.")]
        [System.ComponentModel.Category(PropertyCategory)]
        public IVPGridDragDropHandler DragDropHandler
        {
            get { return (IVPGridDragDropHandler)GetValue(DragDropHandlerProperty); }
            set { SetValue(DragDropHandlerProperty, value); }
        }

        /// <inheritdoc cref="IVPDropTarget" />
        [System.ComponentModel.Description("Gets or sets brush of the drop indicator.")]
        [System.ComponentModel.Category(PropertyCategory)]
        public SolidColorBrush DropIndicatorBrush
        {
            get { return (SolidColorBrush)GetValue(DropIndicatorBrushProperty); }
            set { SetValue(DropIndicatorBrushProperty, value); }
        }
        /// <inheritdoc cref="IVPDragSource" />
        [System.ComponentModel.Description("Gets or sets template of the drag indicator.")]
        [System.ComponentModel.Category(PropertyCategory)]
        public DataTemplate DragIndicatorTemplate
        {
            get { return (DataTemplate)GetValue(DragIndicatorTemplateProperty); }
            set { SetValue(DragIndicatorTemplateProperty, value); }
        }

        /// <inheritdoc cref="IVPDragSource" />
        [System.ComponentModel.Description("Gets or sets template of the drag indicator for multiline drag operations.")]
        [System.ComponentModel.Category(PropertyCategory)]
        public DataTemplate MultilineDragIndicatorTemplate
        {
            get { return (DataTemplate)GetValue(MultilineDragIndicatorTemplateProperty); }
            set { SetValue(MultilineDragIndicatorTemplateProperty, value); }
        }

        /// <summary>
        /// Holds the text that last started edit mode. Unlike _textBuffer it survives the replay
        /// and is reset to an empty string only when a row leaves edit mode.
        /// </summary>
        public string TextInputCache { get; private set; }

        ///<summary>Creates an instance of the <see cref="CVPExtendedXamGrid"/> class.</summary>
        public CVPExtendedXamGrid()
        {
            // Enter must not open the editor, because OnKeyUp uses Enter to move to the next row.
            EditingSettings.IsEnterKeyEditingEnabled = false;
            AutomationProperties.SetAutomationId(this, Name);
        }

        /// <summary>
        /// A null cell resets the remembered column to the first one; otherwise the column's
        /// position in Columns is stored, which is -1 if the column is not found there.
        /// </summary>
        private void UpdateInternalCustomKeyboardNavigationIndex(CellBase cell)
        {
            if (cell == null)
            {
                _focusedCellColumnIndex = 0;
                return;
            }
            _focusedCellColumnIndex = Columns.IndexOf(cell.Column);
        }

        private CellBase GetNextCellForCustomKeyboardNavigation()
        {
            // The variable named column holds the active cell's row; it is null when no cell is
            // active, and GetNextDataRowFromRow then returns null.
            RowBase column = ActiveCell?.Row;
            // Math.Max maps the -1 that IndexOf can return onto column 0.
            int placement = Math.Max(0, _focusedCellColumnIndex);
            if (column is AddNewRow)
            {
                /* If the add-new-row is added return the appropriate cell. */
                return column.Cells[placement];
            }
            // Example: with the remembered index at 2 and the active cell in the last row of an
            // ungrouped grid with no add-new row, this yields cell 2 of the first row.
            RowBase nextRow = GetNextDataRowFromRow(column);
            return nextRow?.Cells[placement];
        }

        /// <summary>
        /// Walks to the row after the given one, climbing through parent managers recursively; null
        /// input or reaching above the top-level manager returns null.
        /// </summary>
        private RowBase GetNextDataRowFromRow(RowBase row)
        {
            if (row == null)
            {
                return null;
            }
            /* If the row is a groupbyrow, its added to a band without a parentrow. */
            if (row.RowType == RowType.GroupByRow)
            {
                /* If there exists a next groupby row in the band is where the next calculated row is, therefore
                 * return the first data row nested in that parent group by row. */
                int nextRowIndex = row.Index + 1;
                // Sibling rows of a group-by row are treated as group-by rows, so the cast assumes
                // every row in that manager is grouped.
                if (nextRowIndex < row.Manager.Rows.Count)
                {
                    GroupByRow nextGroupByRow = (GroupByRow)row.Manager.Rows[nextRowIndex];
                    // Entering the next group means descending to its first data row, not stopping
                    // on the group header.
                    return GetFirstDataRowFromGroupByRow(nextGroupByRow);
                }
                /* If there is no next groupbyrow and no next datarow, the end is reached and should start over at the
                 * beginning without parentrow, meaning the top of the grid, that means recursively go to the top. */
                return GetNextDataRowFromRow(row.Manager.ParentRow);
            }

            /* This check is necessary for a special case of rows that are nested inside a grid as the last row. */
            if (row is ChildBand && row.Manager.ParentRow != null)
            {
                // A child band that is the last nested item continues with the sibling after its
                // parent row, one level up.
                var nextNestedRowIndex = row.Manager.ParentRow.Index + 1;
                if (nextNestedRowIndex < row.Manager.ParentRow.Manager.Rows.Count)
                {
                    return row.Manager.ParentRow.Manager.Rows[nextNestedRowIndex];
                }
            }

            /* If the row isn't a groupbyrow. */
            int nextRowSameLevelIndex = row.Index + 1;
            // Example: in a manager of 5 rows, row index 3 returns Rows[4], while row index 4
            // falls through to the end-of-level handling below.
            if (nextRowSameLevelIndex < row.Manager.Rows.Count)
            {
                /* If the next row is found in the same manager (group by band/child band) return it. */
                return row.Manager.Rows[nextRowSameLevelIndex];
            }
            // Only the top-level manager wraps around; nested managers hand off to their parent
            // instead.
            if (row.Manager.ParentRow == null)
            {
                // When an add-new row exists at the configured position, it is the next stop after
                // the last data row, whether it sits above or below the data.
                if (RowsManager.AddNewRowTop != null
                    && AddRowPosition == AddNewRowLocation.Top)
                {
                    return RowsManager.AddNewRowTop;
                }
                if (RowsManager.AddNewRowBottom != null
                    && AddRowPosition == AddNewRowLocation.Bottom)
                {
                    return RowsManager.AddNewRowBottom;
                }
                // Without an add-new row, the last top-level row wraps to the first, so repeated
                // Enter cycles through the grid.
                if (nextRowSameLevelIndex == row.Manager.Rows.Count && AddRowPosition == AddNewRowLocation.None)
                {
                    return row.Manager.Rows[0];
                }
            }
            /* Because the row is already established as not a groupbyrow, a
             * parent group by row like described before isn't needed here. */
            return GetNextDataRowFromRow(row.Manager.ParentRow);
        }

        /// <summary>
        /// Descends through nested groupings by always taking the first child, so with two grouping
        /// levels it returns the first data row of the first inner group; each group must contain
        /// at least one row.
        /// </summary>
        private RowBase GetFirstDataRowFromGroupByRow(GroupByRow groupByRow)
        {
            Row firstRow = groupByRow.Rows[0];
            return firstRow.RowType != RowType.GroupByRow ? firstRow : GetFirstDataRowFromGroupByRow((GroupByRow)firstRow);
        }

        /// <inheritdoc />
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // The base handler runs first, so arrow keys have already moved ActiveCell by the time
            // the index is recorded below.
            base.OnKeyUp(e);

            /* Enter moves the active cell to the next row. */
            if (e.Key == Key.Return && CurrentEditCell == null)
            {
                // Enter is handled only while no cell is editing; otherwise the key belongs to the
                // editor.
                var nextCellForCustomKeyboardNavigation = GetNextCellForCustomKeyboardNavigation();
                if (nextCellForCustomKeyboardNavigation != null)
                {
                    nextCellForCustomKeyboardNavigation.IsActive = true;
                    nextCellForCustomKeyboardNavigation.IsSelected = true;
                    e.Handled = true;
                }
            }

            // Arrow keys are tracked only when the grid itself raised the event, so arrow keys
            // pressed inside an editor do not change the remembered column.
            if (e.OriginalSource.Equals(this))
            {
                if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up ||
                    e.Key == Key.Down)
                {
                    UpdateInternalCustomKeyboardNavigationIndex(ActiveCell);
                }
            }
        }

        /// <inheritdoc />
        protected override void OnCellEnteredEditMode(Cell cell, FrameworkElement editor)
        {
            // The base call runs first so the editor exists before the buffered text is handled;
            // the buffer applies only to the cell that was active when the text arrived.
            base.OnCellEnteredEditMode(cell, editor);
            if (_textBuffer != null && cell == ActiveCell)
            {
                // The editor type is captured before the dispatcher call because the lambda
                // decides by it whether to replay anything.
                bool isAutocomplete = editor is CVPAutoCompleteComboBox;
                // The syntax editor returns before the dispatcher call, after the buffer is
                // cleared.
                if (editor is CVPEmbeddedSyntaxEditor)
                {
                    // The syntax editor never receives the buffered text; the buffer is simply
                    // dropped.
                    _textBuffer = null;
                    return;
                }
                // Use the dispatcher to make sure we do it after the editor has been initialized.
                editor.Dispatcher.Invoke(() =>
                {
                    // The finally block clears the buffer on every path, including an exception
                    // from the cast or the composition.
                    try
                    {
                        if (!isAutocomplete)
                        {
                            _textBuffer = null;
                            return;
                        }
                        // The buffered text is replayed only if the autocomplete box already shows
                        // text; an empty or whitespace box discards it.
                        if (string.IsNullOrWhiteSpace(((ComboBox)editor).Text))
                        {
                            _textBuffer = null;
                            return;
                        }
                        // Starting a new text composition targeted at the editor delivers the
                        // buffered characters to it as if they had been typed again.
                        TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, editor, _textBuffer));
                    }
                    finally
                    {
                        _textBuffer = null;
                    }
                }, DispatcherPriority.Loaded);
            }
        }

        /// <inheritdoc />
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Typing starts editing only when a cell is active, nothing is editing, the feature
            // flag is on and editing is allowed per cell or per row.
            if (ActiveCell != null && CurrentEditCell == null && IsOnCellActiveInputEnabled
                && (EditingSettings.AllowEditing == EditingType.Cell ||
                    EditingSettings.AllowEditing == EditingType.Row))
            {
                // Allow other handlers to handle the input.
                e.Handled = false;
                // The first keystroke is buffered because the editor does not exist yet;
                // OnCellEnteredEditMode replays it once the editor is ready.
                _textBuffer = e.Text;
                TextInputCache = _textBuffer;
                // Cell mode enters edit mode with the active cell's row and the cell itself; row
                // mode passes only the cell.
                if (EditingSettings.AllowEditing == EditingType.Cell)
                    EnterEditMode(ActiveCell.Row as Row, ActiveCell);
                else
                    EnterEditMode(ActiveCell);
                // Returning skips the base preview handler for this input, while Handled stays
                // false so other handlers still see it.
                return;
            }
            base.OnPreviewTextInput(e);
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Mouse presses can originate from any element in a cell's template, so the enclosing
            // CellControl is looked up through the visual ancestors.
            if (e.OriginalSource is DependencyObject dependencyObject)
            {
                CellControl cellControl = dependencyObject.FindAncestor<CellControl>();
                if (cellControl != null)
                {
                    UpdateInternalCustomKeyboardNavigationIndex(cellControl.Cell);
                    // The cell is activated before the base handler runs, so later handlers
                    // already see the clicked cell as active.
                    ActiveCell = cellControl.Cell;
                }
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <inheritdoc />
        protected override void OnCellClicked(Cell cell)
        {
            UpdateInternalCustomKeyboardNavigationIndex(cell);
            base.OnCellClicked(cell);
        }

        /// <inheritdoc />
        protected override void OnColumnSorted(Column sortedColumn, SortDirection sortDirection)
        {
            // The command runs before the base sort completion; if it throws, the finally block
            // still completes the base work and the exception then propagates.
            try
            {
                ColumnSortedChangedCommandBinding?.Execute(sortedColumn);
            }
            finally
            {
                base.OnColumnSorted(sortedColumn, sortDirection);
                // Deferred through the dispatcher so the remembered column is read from ActiveCell
                // after the grid has finished processing the sort.
                Dispatcher.BeginInvoke((Action) (() => UpdateInternalCustomKeyboardNavigationIndex(ActiveCell)));
            }
        }

        /// <inheritdoc />
        protected override void OnColumnFixedStateChanged(Column column, FixedState previous)
        {
            // The bound command runs before the base handler and receives the column whose fixed
            // state changed.
            ColumnFixedStateChangedCommandBinding?.Execute(column);
            base.OnColumnFixedStateChanged(column, previous);
        }

        /// <inheritdoc />
        protected override bool OnColumnSorting(Column sortedColumn, SortDirection sortDirection)
        {
            // A failing command is logged and swallowed here, so the base handler alone decides
            // the returned value.
            bool result = false;
            try
            {
                ColumnSortingChangedCommandBinding?.Execute(new VPGridColumnSortingEventArgs(sortedColumn, sortDirection));
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
            finally
            {
                result = base.OnColumnSorting(sortedColumn, sortDirection);
            }
            return result;
        }
        /// <inheritdoc />
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            try
            {
                // Modifiers must equal Control exactly, so Ctrl+Shift+A does not trigger
                // select-all.
                if (e.Key == Key.A &&
                    e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                {
                    // While a cell is editing, Ctrl+A is left to the editor's own text selection.
                    if (CurrentEditCell == null || !CurrentEditCell.IsEditing)
                    {
                        SelectAllRowsCommandBinding?.Execute(new VPGridActionCommandEventArgs(this, EVPGridActionCommands.SelectAll));
                    }
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
            finally
            {
                // The base handler runs in finally, so key handling continues even when the
                // command throws.
                base.OnPreviewKeyDown(e);
            }
        }

        /// <inheritdoc />
        protected override void OnRowEnteredEditMode(Row row)
        {
            base.OnRowEnteredEditMode(row);
            // Starting a drag is blocked while a row is being edited; OnRowExitedEditMode lifts
            // the block.
            _dragLocked = true;
        }

        /// <inheritdoc />
        protected override void OnRowExitedEditMode(Row row)
        {
            base.OnRowExitedEditMode(row);
            // Row edit is finished, so the text that started it is no longer current.
            TextInputCache = string.Empty;
            _dragLocked = false;
        }

        /// <inheritdoc />
        protected override bool OnColumnDragStart(Column column)
        {
            // Row drags are blocked during a column drag until OnColumnDragEnded.
            _dragLocked = true;
            return base.OnColumnDragStart(column);
        }
        /// <inheritdoc />
        protected override void OnColumnDragEnded(Column column)
        {
            base.OnColumnDragEnded(column);
            _dragLocked = false;
        }

        /// <summary>
        /// Set during row editing and column dragging; while true, StartDrag refuses to start a row
        /// drag.
        /// </summary>
        private bool _dragLocked;
        private Timer _expandTimer;
        /// <summary>
        /// Re-entrancy flag for OnExpandRow, whose timer ticks run on thread-pool threads and can
        /// overlap.
        /// </summary>
        private bool _timerElapsed;

        void IVPDragSource.StartDrag(IVPDragInfo dragInfo)
        {
            // A drag is refused when it is locked, when the grid does not hold mouse capture, or
            // while a column is being resized; the refusal is signalled with the None effect.
            if (_dragLocked || !IsMouseCaptured || IsColumnResizing)
            {
                dragInfo.Effects = DragDropEffects.None;
                return;
            }
            List<RowBase> draggedRows = new List<RowBase>();
            // FindActualRow supplies the row under the pointer where the drag starts; it may be
            // null, and GetDraggedRows skips it then.
            Row dragStartingRow = FindActualRow(Rows, true);
            draggedRows.AddRange(GetDraggedRows(dragStartingRow));
            dragInfo.SourceItems = draggedRows;
            // The handler's CanDrag decision turns into either all three effects or none; the
            // actual effect is chosen later in DragOver.
            dragInfo.Effects = DragDropHandler.CanDrag(dragInfo) ? DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link : DragDropEffects.None;
            // The payload is the Data object of each dragged row, in the same order as
            // SourceItems.
            DragDropInfo = new VPGridDragDropInfo(dragInfo, dragStartingRow, draggedRows.Count, dragInfo.DragStartPosition)
            {
                Data = dragInfo.SourceItems.OfType<RowBase>().Select(row => row.Data).ToList()
            };
        }

        void IVPDragSource.Dropped(IVPDropInfo dropInfo)
        {
            // Nothing is done on the source side after a drop; the target's Drop method carries
            // out the operation.
            return;
        }

        void IVPDragSource.EndDrag(IVPDragInfo dragInfo)
        {
            // Ends the drag on the source side; clearing the info makes the next DragOver build
            // fresh state.
            DragDropInfo = null;
            CleanupAdorners();
        }

        void IVPDropTarget.DragOver(IVPDropInfo dropInfo)
        {
            // Without a handler there is nothing to ask about drops, so the effects set by the
            // provider are left unchanged.
            if (DragDropHandler == null)
            {
                return;
            }
            // A missing info means the drag started outside this grid; it gets a placeholder that
            // has no drag row and wraps the raw dropped data in a one-element array.
            if (DragDropInfo == null)
            {
                DragDropInfo = new VPGridDragDropInfo(dropInfo.DragInfo, null, 0, dropInfo.DropPosition)
                {
                    Data = new[] {dropInfo.Data}
                };
            }

            // Effects start at None and become Copy or Move only if the handler accepts the drop
            // over the current row.
            dropInfo.Effects = DragDropEffects.None;
            var hit = InputHitTest(dropInfo.DropPosition);
            // The hit-test result is cast to DependencyObject and mapped to the enclosing grid
            // row; that row is null over empty space or headers.
            Row dropOverRow = GetRow((DependencyObject)hit);
            DragDropInfo.DropOverRow = dropOverRow;
            // Rows from another grid arrive without a local drag row; the info is rebuilt from
            // their source rows and marked as external, so drops from it copy.
            if (DragDropInfo.DragRow == null && dropInfo.DragInfo.SourceItems.OfType<Row>().Any())
            {
                DragDropInfo = new VPGridDragDropInfo(dropInfo.DragInfo, dropInfo.DragInfo.SourceItems.OfType<Row>().FirstOrDefault(),
                    dropInfo.DragInfo.SourceItems.OfType<Row>().Count(), dropInfo.DragInfo.DragStartPosition)
                {
                    Data = dropInfo.DragInfo.SourceItems.OfType<RowBase>().Select(row => row.Data).ToList(),
                    DropOverRow = dropOverRow,
                    IsExternalDragSource = true
                };
            }
            if (DragDropHandler.CanDrop(DragDropInfo.DropOverRow, dropInfo))
            {
                // Non-row data always copies; local rows move unless the source is external or
                // Ctrl is held, in which case they copy.
                if (DragDropInfo.DragRow == null)
                    dropInfo.Effects = DragDropEffects.Copy;
                else
                {
                    dropInfo.Effects = DragDropEffects.Move;
                    if (DragDropInfo.IsExternalDragSource || dropInfo.KeyStates.HasFlag(DragDropKeyStates.ControlKey))
                        dropInfo.Effects = DragDropEffects.Copy;
                }
            }
            // HandleDrag always allows scrolling here, so holding the pointer near an edge keeps
            // scrolling the grid.
            HandleDrag(dropInfo, true);
            return;
        }

        void IVPDropTarget.Drop(IVPDropInfo dropInfo)
        {
            // A drop is ignored if no drag state exists or no handler is set.
            if (DragDropInfo == null || DragDropHandler == null)
            {
                return;
            }
            // The handler receives the target chosen by UpdateDragState, which can differ from the
            // row under the pointer when that row was not a valid target.
            DragDropHandler.Drop(DragDropInfo.DropTargetRow, dropInfo);
            DragDropInfo = null;
            CleanupAdorners();
            return;
        }

        void IVPDropTarget.DragLeave(IVPDropInfo dropInfo)
        {
            // For external drags, clearing DragRow makes DragOver rebuild the external info when
            // the pointer comes back.
            if (DragDropInfo?.IsExternalDragSource == true)
            {
                DragDropInfo.DragRow = null;
            }
            CleanupAdorners();
        }

        /// <summary>
        /// Runs on a timer thread; the guard skips ticks that arrive while an earlier tick is still
        /// running.
        /// </summary>
        private void OnExpandRow(object sender, ElapsedEventArgs e)
        {
            if (_timerElapsed)
            {
                return;
            }
            try
            {
                _timerElapsed = true;
                // Row expansion must happen on the UI thread, so it is marshalled through
                // Dispatcher.Invoke at Render priority.
                Dispatcher.Invoke(() =>
                {
                    // Only a collapsed data row that has children is expanded; group-by rows are
                    // expanded directly in HandleDrag.
                    if (DragDropInfo.DropOverRow is Row data_row_drop_over && data_row_drop_over.RowType == RowType.DataRow &&
                        data_row_drop_over.HasChildren && !data_row_drop_over.IsExpanded)
                    {
                        data_row_drop_over.IsExpanded = true;
                    }
                }, DispatcherPriority.Render);
                // The timer stops after one expansion, so each hover expands at most one row until
                // HandleDrag restarts it.
                _expandTimer.Stop();
            }
            finally
            {
                // Resetting the flag in finally keeps later ticks from being skipped for good if
                // the dispatcher call throws.
                _timerElapsed = false;
            }
        }

        /// <summary>
        /// Stops the expand timer and removes both adorners; nulling them makes the next drag
        /// create fresh adorners.
        /// </summary>
        private void CleanupAdorners()
        {
            _expandTimer?.Stop();
            GridDropAdorner?.Remove();
            GridDropAdorner = null;
            DragAdorner?.Remove();
            DragAdorner = null;
        }

        private List<RowBase> GetDraggedRows(RowBase dragStartingRow)
        {
            List<RowBase> result = new List<RowBase>();
            try
            {
                // The dragged set is every selected row plus the row where the drag started, added
                // once if it was not already selected.
                result.AddRange(this.SelectionSettings.SelectedRows.OfType<RowBase>().ToList());
                if (dragStartingRow != null && !result.Contains(dragStartingRow))
                {
                    result.Add(dragStartingRow);
                }
                // Only the first row whose data is an empty variable is removed, so a selection
                // holding two such rows still drags one of them.
                if ((result.Select(r => r.Data).OfType<IVPVariable>()).Any(v => v.IsEmptyVariable))
                {
                    var rowToRemove = result.FirstOrDefault(r => (r.Data as IVPVariable)?.IsEmptyVariable ?? false);
                    if (rowToRemove != null)
                    {
                        result.Remove(rowToRemove);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the rows gathered so far are returned, so
                // StartDrag still gets a list.
                VPLoggingFunctions.Error(this, ex);
            }
            return result;
        }

        /// <summary>
        /// Checks the group-by panel first, then the expansion indicator, row selector and add-new
        /// cells, and finally any cell; the first ancestor found determines the row.
        /// </summary>
        private Row GetRow(DependencyObject originalSource)
        {
            var groupedByRowCell = originalSource.FindAncestor<GroupByRowCellsPanel>();
            if (groupedByRowCell != null)
            {
                // The result is cast with as, so a row that is not a Row yields null instead of an
                // exception.
                return groupedByRowCell.Row as Row;
            }
            ExpansionIndicatorCellControl expansionIndicatorCell = originalSource.FindAncestor<ExpansionIndicatorCellControl>();
            if (expansionIndicatorCell != null)
            {
                return expansionIndicatorCell.Cell.Row as Row;
            }
            RowSelectorCellControl rowSelectorCell = originalSource.FindAncestor<RowSelectorCellControl>();
            if (rowSelectorCell != null)
            {
                return rowSelectorCell.Cell.Row as Row;
            }
            AddNewRowCellControl addNewRowCell = originalSource.FindAncestor<AddNewRowCellControl>();
            if (addNewRowCell != null)
            {
                return addNewRowCell.Cell.Row as Row;
            }
            // Returns null when the element is not inside any cell, such as over headers or empty
            // space.
            return originalSource.FindAncestor<CellControl>()?.Cell?.Row as Row;
        }

        private void HandleDrag(IVPDropInfo dropInfo, bool allowScrolling)
        {
            // Both DragOver and OnDragDropHandlerChanged can leave DragDropInfo null, so each
            // adorner update is skipped without drag state.
            if (DragDropInfo == null || dropInfo == null)
            {
                return;
            }
            Row dropOverRow = DragDropInfo.DropOverRow;
            // Group-by rows open at once when hovered so their child rows can serve as drop
            // targets.
            if (dropOverRow is GroupByRow groupByRow)
            {
                groupByRow.IsExpanded = true;
            }
            bool dropOverRowIsDataRow = dropOverRow?.RowType == RowType.DataRow;
            bool dropOverRowIsAddNewRow = dropOverRow?.RowType == RowType.AddRow;
            if (dropOverRowIsDataRow)
            {
                // Over a data row without children a running expand timer is stopped, so leaving a
                // parent row before its second elapses cancels the expansion.
                if (!dropOverRow.HasChildren)
                {
                    if (_expandTimer?.Enabled ?? false)
                    {
                        _expandTimer?.Stop();
                    }
                }
                else if (!dropOverRow.IsExpanded && dropInfo.Effects != DragDropEffects.None)
                {
                    if (!(_expandTimer?.Enabled ?? false))
                    {
                        _expandTimer?.Start();
                    }
                }
                UpdateDragState(dropInfo);
            }
            else if (dropOverRowIsAddNewRow)
            {
                // The add-new row at the top places new items after it, and at the bottom before
                // it, so drops always land beside the data rows.
                dropInfo.InsertPosition = AddRowPosition == AddNewRowLocation.Top ? EVPRelativeInsertPosition.AfterTargetItem : EVPRelativeInsertPosition.BeforeTargetItem;
                UpdateDragState(dropInfo);
            }
            else
            {
                // Over anything else the drop is refused and the target is cleared, so Drop passes
                // a null target row to the handler.
                dropInfo.Effects = DragDropEffects.None;
                if (DragDropInfo != null)
                {
                    DragDropInfo.DropTargetRow = null;
                    DragDropInfo.DropPosition = (EVPRelativeInsertPosition)(-1);
                }
            }
            if (allowScrolling)
            {
                // Scrolling runs before the adorners are positioned, so both adorners use the
                // scroll position already updated for this move.
                AdjustScrollPosition(dropInfo);
            }
            UpdateDropAdornerLayer(dropInfo);
            UpdateDragAdornerLayer(dropInfo);
        }

        /// <summary>
        /// Scrolls one unit per DragOver while the pointer is within 40 pixels of the top or bottom
        /// edge; example: with ActualHeight 500, Y = 480 scrolls down by one, while Y = 200 does
        /// nothing.
        /// </summary>
        private void AdjustScrollPosition(IVPDropInfo dropInfo)
        {
            var dropPosition = dropInfo.DropPosition;
            if (dropPosition.Y < ActualHeight && dropPosition.Y > ActualHeight - 40 &&
                VerticalScrollBar.Value < VerticalScrollBar.Maximum)
            {
                VerticalScrollBar.Value = Math.Min(VerticalScrollBar.Value + 1, VerticalScrollBar.Maximum);
            }
            else if (dropPosition.Y > 0 && dropPosition.Y < 40 && VerticalScrollBar.Value > VerticalScrollBar.Minimum)
            {
                // Scrolling up clamps the value at zero.
                VerticalScrollBar.Value = Math.Max(VerticalScrollBar.Value - 1, 0);
            }
        }

        private void UpdateDragState(IVPDropInfo dropInfo)
        {
            if (DragDropInfo == null || dropInfo == null)
            {
                return;
            }
            // The target row and insert position are written only when one of them changes;
            // example: hovering over the same row while the insert position moves from before to
            // after updates only when the position differs.
            bool updateDragState = false;
            Row newDropOverRow = DragDropInfo.DropOverRow;
            EVPRelativeInsertPosition newDropPosition = dropInfo.InsertPosition;
            // The target is updated when the row or the insert position changes.
            if (newDropOverRow == DragDropInfo.DropTargetRow)
            {
                if (DragDropInfo.DropPosition != newDropPosition)
                {
                    updateDragState = true;
                }
            }
            else
            {
                updateDragState = true;
            }
            if (updateDragState)
            {
                DragDropInfo.DropTargetRow = newDropOverRow;
                DragDropInfo.DropPosition = newDropPosition;
            }
        }

        /// <summary>
        /// The drag adorner is created once per drag and then moved with the pointer on every
        /// DragOver.
        /// </summary>
        private void UpdateDragAdornerLayer(IVPDropInfo dropInfo)
        {
            if (DragDropInfo == null)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (DragAdorner == null)
            {
                // A drag count of one uses the single-item template and a larger count uses the
                // multiline template; if the needed template is missing, or the count is zero, a
                // row-based adorner is built from the source rows instead.
                if (DragDropInfo.DragCount == 1 && DragIndicatorTemplate != null)
                {
                    DragAdorner = new VPGridDragAdorner(this, layer, DragDropInfo.Data, DragIndicatorTemplate);
                }
                else if (DragDropInfo.DragCount > 1 && MultilineDragIndicatorTemplate != null)
                {
                    DragAdorner = new VPGridDragAdorner(this, layer, DragDropInfo.Data, MultilineDragIndicatorTemplate);
                }
                else
                {
                    var dragSource = DragDropInfo.DragInfo.SourceItems.OfType<Row>().ToList();
                    DragAdorner = new VPGridDragAdorner(this, layer, dragSource);
                }
                // The provider receives the adorner so it can use it in its own drag handling.
                DragDropHandler.DragDropProvider.SpecialDragAdorner = DragAdorner;
            }
            // Attach runs on every update, so the adorner returns after a temporary removal.
            DragAdorner.Attach();
            DragAdorner.UpdatePosition(dropInfo.DropPosition);
        }

        private void UpdateDropAdornerLayer(IVPDropInfo dropInfo)
        {
            if (DragDropInfo == null)
            {
                return;
            }

            if (GridDropAdorner == null)
            {
                // The drop line uses DropIndicatorBrush as read when the adorner is first created;
                // a later brush change does not reach an existing adorner.
                GridDropAdorner = new VPGridDropAdorner(this, DropIndicatorBrush, 2);
            }
            // No line is drawn when the drop is refused or when the hovered row has no control,
            // for example when a row is not realised.
            if (dropInfo.Effects == DragDropEffects.None || DragDropInfo.DropOverRow?.Control == null)
            {
                GridDropAdorner.Remove();
                return;
            }
            // The row's top-left corner is converted to grid coordinates, so the line marks the
            // row's top edge unless the drop goes after it.
            var targetPoint = DragDropInfo.DropOverRow.Control.TranslatePoint(new Point(), this);
            if (DragDropInfo.DropPosition == EVPRelativeInsertPosition.AfterTargetItem)
            {
                // For an after-target drop the line moves down by the row height to the bottom
                // edge.
                targetPoint.Y += DragDropInfo.DropOverRow.ActualHeight;
            }
            // The line spans the grid width minus the vertical scrollbar, so it does not overlap
            // the scrollbar.
            var width = ActualWidth - VerticalScrollBar.ActualWidth;
            GridDropAdorner.Attach();
            GridDropAdorner.UpdatePositionAndWidth(targetPoint, width);
        }
    }
}
