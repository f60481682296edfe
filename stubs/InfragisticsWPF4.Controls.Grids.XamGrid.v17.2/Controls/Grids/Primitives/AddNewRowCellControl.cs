// Stand-in for the Infragistics XamGrid AddNewRowCellControl, written from its callers in this
// project: the element that shows a cell of the row for adding an item.
namespace Infragistics.Controls.Grids.Primitives
{
    public class AddNewRowCellControl : CellControlBase
    {
        internal AddNewRowCellControl(CellBase cell)
            : base(cell)
        {
        }
    }
}
