// Stand-in for the Infragistics XamGrid ColumnLayout, written from its callers in this project:
// the layout that the grid's columns share; its ColumnWidth, where set, replaces the grid's.
namespace Infragistics.Controls.Grids
{
    public class ColumnLayout
    {
        private readonly XamGrid _grid;
        private ColumnWidth? _columnWidth;

        internal ColumnLayout(XamGrid grid)
        {
            _grid = grid;
        }

        public ColumnWidth? ColumnWidth
        {
            get { return _columnWidth; }
            set
            {
                _columnWidth = value;
                _grid.InvalidateRows();
            }
        }
    }
}
