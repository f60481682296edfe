// Stand-in for the Infragistics XamGrid SelectedRowsCollection, written from its callers in this
// project: the selected rows of a grid. Each change tells the grid, which raises
// SelectedRowsCollectionChanged with the rows selected before and after.
namespace Infragistics.Controls.Grids
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class SelectedRowsCollection : Collection<Row>
    {
        private readonly XamGrid _grid;

        internal SelectedRowsCollection(XamGrid grid)
        {
            _grid = grid;
        }

        private SelectedRowsCollection(IEnumerable<Row> rows)
            : base(rows.ToList())
        {
        }

        protected override void InsertItem(int index, Row item)
        {
            var previous = Snapshot();
            base.InsertItem(index, item);
            Changed(previous);
        }

        protected override void SetItem(int index, Row item)
        {
            var previous = Snapshot();
            base.SetItem(index, item);
            Changed(previous);
        }

        protected override void RemoveItem(int index)
        {
            var previous = Snapshot();
            base.RemoveItem(index);
            Changed(previous);
        }

        protected override void ClearItems()
        {
            if (Count == 0)
                return;
            var previous = Snapshot();
            base.ClearItems();
            Changed(previous);
        }

        private SelectedRowsCollection Snapshot()
        {
            return new SelectedRowsCollection(this);
        }

        private void Changed(SelectedRowsCollection previous)
        {
            _grid?.OnSelectedRowsChanged(new SelectionCollectionChangedEventArgs<SelectedRowsCollection>(previous, Snapshot()));
        }
    }
}
