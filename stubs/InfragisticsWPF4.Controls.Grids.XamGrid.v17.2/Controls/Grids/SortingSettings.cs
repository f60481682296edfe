// Stand-in for the Infragistics XamGrid SortingSettings, written from its callers in this
// project: whether a click on a column header sorts the rows, and in which order first.
namespace Infragistics.Controls.Grids
{
    public class SortingSettings
    {
        public bool AllowSorting { get; set; } = true;

        /// <summary>Whether sorting by one column keeps the rows sorted by the others as a tie-break.</summary>
        public bool AllowMultipleColumnSorting { get; set; }

        public bool ShowSortIndicator { get; set; } = true;

        public SortDirection FirstSortDirection { get; set; } = SortDirection.Ascending;
    }
}
