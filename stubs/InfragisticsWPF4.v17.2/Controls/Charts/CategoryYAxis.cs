// Stand-in for the Infragistics CategoryYAxis, written from its callers in this project:
// a vertical axis of categories of a XamDataChart.
namespace Infragistics.Controls.Charts
{
    public class CategoryYAxis : Axis
    {
    }
}
