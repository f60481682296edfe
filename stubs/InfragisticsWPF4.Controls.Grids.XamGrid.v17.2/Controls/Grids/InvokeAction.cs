// Stand-in for the Infragistics XamGrid enum InvokeAction, written from its callers in this project:
// what caused an action.
namespace Infragistics.Controls.Grids
{
    public enum InvokeAction
    {
        Click,
        Keyboard,
        Code
    }
}
