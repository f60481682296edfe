// Stand-in for the Infragistics XamGrid enum MouseEditingAction, written from its callers in this project:
// which click starts editing.
namespace Infragistics.Controls.Grids
{
    public enum MouseEditingAction
    {
        None,
        SingleClick
    }
}
