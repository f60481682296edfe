// Stand-in for the Infragistics XamGrid CellBaseCollection, written from its callers in this
// project: the cells of a row, in column order.
namespace Infragistics.Controls.Grids
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class CellBaseCollection : ReadOnlyCollection<CellBase>
    {
        internal CellBaseCollection(IList<CellBase> cells)
            : base(cells)
        {
        }
    }
}
