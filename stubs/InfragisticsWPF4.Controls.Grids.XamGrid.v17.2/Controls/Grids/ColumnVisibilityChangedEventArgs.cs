// Stand-in for the Infragistics XamGrid ColumnVisibilityChangedEventArgs, written from its
// callers in this project: names the column shown or hidden.
namespace Infragistics.Controls.Grids
{
    using System;

    public class ColumnVisibilityChangedEventArgs : EventArgs
    {
        public ColumnVisibilityChangedEventArgs(ColumnBase column)
        {
            Column = column;
        }

        public ColumnBase Column { get; }
    }
}
