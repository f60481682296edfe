// Stand-in for the Infragistics XamGrid enum ColumnResizingType, written from its callers in this project:
// whether columns can be resized.
namespace Infragistics.Controls.Grids
{
    public enum ColumnResizingType
    {
        Disabled,
        Immediate
    }
}
