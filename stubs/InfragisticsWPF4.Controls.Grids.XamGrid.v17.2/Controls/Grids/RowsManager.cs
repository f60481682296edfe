// Stand-in for the Infragistics XamGrid RowsManager, written from its callers in this project:
// makes and keeps the rows of a grid, a row for each data item, and the rows for adding items
// where the grid's AddNewRowSettings ask for them.
namespace Infragistics.Controls.Grids
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class RowsManager
    {
        private AddNewRow _addNewRowTop;
        private AddNewRow _addNewRowBottom;

        internal RowsManager(XamGrid grid, Row parentRow)
        {
            Grid = grid;
            ParentRow = parentRow;
        }

        public RowCollection Rows { get; } = new RowCollection();

        /// <summary>The row whose child rows these are; null for the grid's own rows.</summary>
        public Row ParentRow { get; }

        public AddNewRow AddNewRowTop => AddsAt(AddNewRowLocation.Top) ? _addNewRowTop ?? (_addNewRowTop = new AddNewRow(this)) : null;

        public AddNewRow AddNewRowBottom => AddsAt(AddNewRowLocation.Bottom) ? _addNewRowBottom ?? (_addNewRowBottom = new AddNewRow(this)) : null;

        internal XamGrid Grid { get; }

        /// <summary>
        /// Makes the rows anew for the items, in the column sort order. A row whose item stays keeps
        /// its row object; each new row is handed to OnInitializeRow. Returns the rows that are gone.
        /// </summary>
        internal List<Row> Reset(IEnumerable items)
        {
            var before = Rows.ToList();
            var old = new Dictionary<object, Row>();
            foreach (Row row in before)
            {
                if (row.Data != null && !old.ContainsKey(row.Data))
                    old[row.Data] = row;
            }
            var rows = new List<Row>();
            var created = new List<Row>();
            foreach (object item in items?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                if (item != null && old.TryGetValue(item, out Row row))
                    old.Remove(item);
                else
                {
                    row = new Row(this, item);
                    created.Add(row);
                }
                rows.Add(row);
            }
            Rows.Reset(Grid.Sort(rows));
            foreach (Row row in created)
                Grid.InitializeRow(row);
            return before.Except(rows).ToList();
        }

        /// <summary>Takes in a row made for an item that is about to be added, so that the next Reset keeps it.</summary>
        internal void Adopt(Row row)
        {
            Rows.Reset(Rows.Concat(new[] { row }).ToList());
        }

        /// <summary>Starts the add row afresh once its item has been added.</summary>
        internal void Renew(AddNewRow row)
        {
            if (row == _addNewRowTop)
                _addNewRowTop = null;
            if (row == _addNewRowBottom)
                _addNewRowBottom = null;
        }

        private bool AddsAt(AddNewRowLocation location)
        {
            return ParentRow == null && Grid.AddNewRowSettings.AllowAddNewRow == location;
        }
    }
}
