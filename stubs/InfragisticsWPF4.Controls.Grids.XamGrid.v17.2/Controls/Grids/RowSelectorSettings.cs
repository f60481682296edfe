// Stand-in for the Infragistics XamGrid RowSelectorSettings, written from its callers in this
// project: whether a selector cell shows before each row, whether it shows the row number, and
// its style.
namespace Infragistics.Controls.Grids
{
    using System.Windows;

    public class RowSelectorSettings
    {
        private readonly XamGrid _grid;
        private bool _enableRowNumbering;
        private Visibility _visibility = Visibility.Collapsed;
        private Style _style;

        internal RowSelectorSettings(XamGrid grid)
        {
            _grid = grid;
        }

        public bool EnableRowNumbering
        {
            get { return _enableRowNumbering; }
            set
            {
                _enableRowNumbering = value;
                _grid.InvalidateRows();
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                _grid.InvalidateRows();
            }
        }

        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value;
                _grid.InvalidateRows();
            }
        }
    }
}
