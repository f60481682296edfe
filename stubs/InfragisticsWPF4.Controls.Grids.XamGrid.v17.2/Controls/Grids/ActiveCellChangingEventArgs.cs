// Stand-in for the Infragistics XamGrid ActiveCellChangingEventArgs, written from its callers in
// this project: set Cancel to keep the active cell.
namespace Infragistics.Controls.Grids
{
    using System.ComponentModel;

    public class ActiveCellChangingEventArgs : CancelEventArgs
    {
    }
}
