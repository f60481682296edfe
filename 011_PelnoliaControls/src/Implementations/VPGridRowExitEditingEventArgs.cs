/*
 * Event data for leaving row edit mode. It carries the row, the cell values before editing, the
 * current values of the row's editable cells and whether the changes are committed.
 */
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Grids;

namespace Pelnolia.Controls.Implementations
{
    public class VPGridRowExitEditingEventArgs : VPGridCancellableEventArgs<Cell>
    {
        public IReadOnlyDictionary<string, object> OriginalCellValues { get; private set; }

        public IReadOnlyDictionary<string, object> NewCellValues { get; private set; }

        public bool CommitChanges { get; private set; }

        public RowBase Row { get; private set; }

        public VPGridRowExitEditingEventArgs(Cell activeCell, Dictionary<string, object> originalCellValues, bool commitChanges) : base(activeCell)
        {
            if (activeCell != null)
            {
                Row = activeCell.Row;
                OriginalCellValues = originalCellValues;
                // Keyed by display name, so two editable columns with the same name throw
                // ArgumentException.
                NewCellValues = Row.Cells
                    .Where(c => c.IsEditable)
                    .ToDictionary(c => c.Column.DisplayNameResolved, c => c.Value);
            }
            else
            {
                // OriginalCellValues has not been set at this point, so with no active cell, Row
                // and both dictionaries stay null.
                NewCellValues = OriginalCellValues;
            }
            
            CommitChanges = commitChanges;
        }
    }
}
