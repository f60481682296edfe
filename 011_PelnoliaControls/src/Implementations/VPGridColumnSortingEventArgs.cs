/*
 * Immutable event data naming the grid column being sorted and the sort direction requested.
 */
using Infragistics.Controls.Grids;

namespace Pelnolia.Controls.Implementations
{
    public class VPGridColumnSortingEventArgs
    {
        public Column Column { get; }

        public SortDirection SortDirection { get; }

        public VPGridColumnSortingEventArgs(Column column, SortDirection sortDirection)
        {
            Column = column;
            SortDirection = sortDirection;
        }
        
    }
}
