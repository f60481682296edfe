// Stand-in for the Infragistics XamGrid ColumnResizingSettings, written from its callers in this
// project: how the user may resize columns. The stand-in sizes columns itself and offers no
// resizing, so these settings are only kept.
namespace Infragistics.Controls.Grids
{
    public class ColumnResizingSettings
    {
        public bool AllowCellAreaResizing { get; set; }

        public ColumnResizingType AllowColumnResizing { get; set; } = ColumnResizingType.Immediate;

        public bool AllowDoubleClickToSize { get; set; } = true;

        public bool AllowMultipleColumnResize { get; set; }
    }
}
