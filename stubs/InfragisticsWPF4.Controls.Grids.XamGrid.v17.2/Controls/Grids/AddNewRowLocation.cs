// Stand-in for the Infragistics XamGrid enum AddNewRowLocation, written from its callers in this project:
// where the row for adding an item shows.
namespace Infragistics.Controls.Grids
{
    public enum AddNewRowLocation
    {
        None,
        Top,
        Bottom
    }
}
