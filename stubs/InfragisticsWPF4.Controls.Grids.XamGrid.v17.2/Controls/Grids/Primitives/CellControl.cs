// Stand-in for the Infragistics XamGrid CellControl, written from its callers in this project:
// the element that shows a cell of a data row.
namespace Infragistics.Controls.Grids.Primitives
{
    public class CellControl : CellControlBase
    {
        internal CellControl(CellBase cell)
            : base(cell)
        {
        }
    }
}
