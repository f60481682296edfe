// Stand-in for the Infragistics XamGrid SelectionSettings, written from its callers in this
// project: how many cells, columns and rows the user can select, what a click selects, and the
// rows selected.
namespace Infragistics.Controls.Grids
{
    public class SelectionSettings
    {
        internal SelectionSettings(XamGrid grid)
        {
            SelectedRows = new SelectedRowsCollection(grid);
        }

        public SelectionType CellSelection { get; set; } = SelectionType.Multiple;

        public SelectionType ColumnSelection { get; set; } = SelectionType.None;

        public SelectionType RowSelection { get; set; } = SelectionType.Multiple;

        public CellSelectionAction CellClickAction { get; set; } = CellSelectionAction.SelectCell;

        public SelectedRowsCollection SelectedRows { get; }
    }
}
