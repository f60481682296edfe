// Stand-in for the Infragistics XamGrid AddNewRowSettings, written from its callers in this
// project: where the row for adding items shows, how it is edited, and its style.
namespace Infragistics.Controls.Grids
{
    using System.Windows;

    public class AddNewRowSettings : EditingSettingsBase
    {
        private readonly XamGrid _grid;
        private AddNewRowLocation _allowAddNewRow;
        private Style _style;

        internal AddNewRowSettings(XamGrid grid)
        {
            _grid = grid;
        }

        public AddNewRowLocation AllowAddNewRow
        {
            get { return _allowAddNewRow; }
            set
            {
                _allowAddNewRow = value;
                _grid.InvalidateRows();
            }
        }

        /// <summary>The style of the add row's cells.</summary>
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
