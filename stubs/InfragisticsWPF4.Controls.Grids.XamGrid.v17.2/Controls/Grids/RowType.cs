// Stand-in for the Infragistics XamGrid enum RowType, written from its callers in this project:
// the kind of a row.
namespace Infragistics.Controls.Grids
{
    public enum RowType
    {
        DataRow,
        HeaderRow,
        AddRow,
        FilterRow,
        GroupByRow
    }
}
