// Stand-in for the Infragistics CategoryXAxis, written from its callers in this project:
// a horizontal axis of categories of a XamDataChart.
namespace Infragistics.Controls.Charts
{
    public class CategoryXAxis : Axis
    {
    }
}
