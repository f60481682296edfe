// Stand-in for the Infragistics XamGrid enum SortDirection, written from its callers in this project:
// the order of a sorted column.
namespace Infragistics.Controls.Grids
{
    public enum SortDirection
    {
        None,
        Ascending,
        Descending
    }
}
