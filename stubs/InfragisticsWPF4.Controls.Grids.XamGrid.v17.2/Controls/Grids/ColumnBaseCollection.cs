// Stand-in for the Infragistics XamGrid ColumnBaseCollection, written from its callers in this
// project: the columns of a grid, in the order they show.
namespace Infragistics.Controls.Grids
{
    using System.Collections.ObjectModel;

    public class ColumnBaseCollection : ObservableCollection<ColumnBase>
    {
    }
}
