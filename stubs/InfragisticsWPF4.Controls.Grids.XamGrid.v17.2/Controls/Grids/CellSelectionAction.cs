// Stand-in for the Infragistics XamGrid enum CellSelectionAction, written from its callers in this project:
// what a click on a cell selects.
namespace Infragistics.Controls.Grids
{
    public enum CellSelectionAction
    {
        SelectCell,
        SelectRow
    }
}
