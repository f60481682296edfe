// Stand-in for the Infragistics XamGrid RowCollection, written from its callers in this project:
// the rows of a grid or a band, in the order they show.
namespace Infragistics.Controls.Grids
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class RowCollection : ReadOnlyCollection<Row>
    {
        internal RowCollection()
            : base(new List<Row>())
        {
        }

        internal void Reset(IEnumerable<Row> rows)
        {
            var list = (List<Row>)Items;
            list.Clear();
            list.AddRange(rows);
        }
    }
}
