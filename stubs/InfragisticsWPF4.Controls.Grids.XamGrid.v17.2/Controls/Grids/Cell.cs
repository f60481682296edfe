// Stand-in for the Infragistics XamGrid Cell, written from its callers in this project:
// the cell of a data row or an add row.
namespace Infragistics.Controls.Grids
{
    public class Cell : CellBase
    {
        internal Cell(RowBase row, Column column)
            : base(row, column)
        {
        }
    }
}
