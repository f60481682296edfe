// Stand-in for the Infragistics XamGrid GroupByRowCellsPanel, written from its callers in this
// project: the element that shows a group's heading row. The stand-in does not group, so it makes
// no such element.
namespace Infragistics.Controls.Grids.Primitives
{
    public class GroupByRowCellsPanel : CellsPanel
    {
        internal GroupByRowCellsPanel(RowsPanel owner, RowBase row)
            : base(owner, row)
        {
        }
    }
}
