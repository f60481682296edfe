// Stand-in for the Infragistics XamGrid RowBase, written from its callers in this project:
// one row of a grid, over one data item, with a cell for each column.
namespace Infragistics.Controls.Grids
{
    using System.Collections.Generic;
    using System.Linq;
    using Infragistics.Controls.Grids.Primitives;

    public abstract class RowBase
    {
        private readonly Dictionary<Column, CellBase> _cells = new Dictionary<Column, CellBase>();

        internal RowBase(RowsManager manager, object data)
        {
            Manager = manager;
            Data = data;
        }

        public object Data { get; internal set; }

        public RowsManager Manager { get; }

        public abstract RowType RowType { get; }

        /// <summary>The position of the row among the rows of its manager; -1 for a row outside them.</summary>
        public int Index => Manager.Rows.IndexOf(this as Row);

        /// <summary>The columns the row shows.</summary>
        public ColumnBaseCollection Columns => Manager.Grid.Columns;

        /// <summary>A cell for each column the row shows, in column order; a cell stays the same object while its column stays.</summary>
        public CellBaseCollection Cells
        {
            get
            {
                var columns = Columns.OfType<Column>().ToList();
                foreach (Column gone in _cells.Keys.Except(columns).ToList())
                    _cells.Remove(gone);
                return new CellBaseCollection(columns.Select(column =>
                    _cells.TryGetValue(column, out CellBase cell) ? cell : _cells[column] = new Cell(this, column)).ToList());
            }
        }

        /// <summary>The panel that shows the row while it is in view; null otherwise.</summary>
        public CellsPanel Control { get; internal set; }

        public double ActualHeight => Control?.ActualHeight ?? 0d;

        public bool IsMouseOver => Control?.IsMouseOver ?? false;
    }
}
