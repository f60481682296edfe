// Stand-in for the Infragistics XamGrid enum DropOperationType, written from its callers in this
// project: the kind of a column drop. The stand-in has no column dragging, so no value is used.
namespace Infragistics.Controls.Grids
{
    public enum DropOperationType
    {
    }
}
