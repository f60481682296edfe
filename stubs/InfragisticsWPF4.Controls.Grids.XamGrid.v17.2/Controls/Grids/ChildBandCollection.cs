// Stand-in for the Infragistics XamGrid ChildBandCollection, written from its callers in this
// project: the child bands of a row.
namespace Infragistics.Controls.Grids
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class ChildBandCollection : ReadOnlyCollection<ChildBand>
    {
        internal ChildBandCollection()
            : base(new List<ChildBand>())
        {
        }
    }
}
