// Stand-in for the Infragistics XamGrid Column, written from its callers in this project:
// a column that shows one cell a row and can be sorted.
namespace Infragistics.Controls.Grids
{
    public abstract class Column : ColumnBase
    {
        internal SortDirection SortDirection { get; set; }
    }
}
