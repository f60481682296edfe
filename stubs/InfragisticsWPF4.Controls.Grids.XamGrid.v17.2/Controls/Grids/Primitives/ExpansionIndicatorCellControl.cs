// Stand-in for the Infragistics XamGrid ExpansionIndicatorCellControl, written from its callers
// in this project: the indicator that expands a row's child rows. The stand-in shows no child
// bands, so it makes no such element.
namespace Infragistics.Controls.Grids.Primitives
{
    public class ExpansionIndicatorCellControl : CellControlBase
    {
        internal ExpansionIndicatorCellControl(CellBase cell)
            : base(cell)
        {
        }
    }
}
