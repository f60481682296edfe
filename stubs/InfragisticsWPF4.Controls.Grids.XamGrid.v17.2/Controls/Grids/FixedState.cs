// Stand-in for the Infragistics XamGrid enum FixedState, written from its callers in this
// project: where a column is pinned. The stand-in has no column pinning, so no value is used.
namespace Infragistics.Controls.Grids
{
    public enum FixedState
    {
    }
}
