// Stand-in for the Infragistics XamGrid enum EditingType, written from its callers in this project:
// what the user edits at once.
namespace Infragistics.Controls.Grids
{
    public enum EditingType
    {
        None,
        Cell,
        Row,
        Hover
    }
}
