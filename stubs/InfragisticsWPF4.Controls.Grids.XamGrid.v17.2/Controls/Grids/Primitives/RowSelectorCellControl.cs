// Stand-in for the Infragistics XamGrid RowSelectorCellControl, written from its callers in this
// project: the selector before a row; a click on it selects the row, and it shows the row's
// number where the grid numbers its rows.
namespace Infragistics.Controls.Grids.Primitives
{
    using System.Windows;

    public class RowSelectorCellControl : CellControlBase
    {
        internal RowSelectorCellControl(CellBase cell)
            : base(cell)
        {
        }

        internal override Style ResolveStyle()
        {
            return Cell.Row.Manager.Grid.RowSelectorSettings.Style;
        }

        internal override void ShowValue()
        {
            bool numbered = Cell.Row.Manager.Grid.RowSelectorSettings.EnableRowNumbering && Cell.Row.Index >= 0;
            Content = numbered ? (Cell.Row.Index + 1).ToString() : null;
        }
    }
}
