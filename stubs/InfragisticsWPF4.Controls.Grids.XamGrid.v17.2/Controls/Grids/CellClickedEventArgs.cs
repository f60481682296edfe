// Stand-in for the Infragistics XamGrid CellClickedEventArgs, written from its callers in this
// project, which name the type only: the event data of a cell click.
namespace Infragistics.Controls.Grids
{
    using System;

    public class CellClickedEventArgs : EventArgs
    {
    }
}
