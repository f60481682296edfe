// Stand-in for the Infragistics XamGrid ColumnLayoutAssignedEventArgs, written from its callers
// in this project, which hand it on only: the event data of columns laid out for new items.
namespace Infragistics.Controls.Grids
{
    using System;

    public class ColumnLayoutAssignedEventArgs : EventArgs
    {
    }
}
