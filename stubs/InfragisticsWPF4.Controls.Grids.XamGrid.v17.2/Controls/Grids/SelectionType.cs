// Stand-in for the Infragistics XamGrid enum SelectionType, written from its callers in this project:
// how many items the user can select.
namespace Infragistics.Controls.Grids
{
    public enum SelectionType
    {
        None,
        Single,
        Multiple
    }
}
