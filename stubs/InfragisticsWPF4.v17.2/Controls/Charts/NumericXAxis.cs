// Stand-in for the Infragistics NumericXAxis, written from its callers in this project:
// a horizontal axis of numbers of a XamDataChart.
namespace Infragistics.Controls.Charts
{
    public class NumericXAxis : Axis
    {
    }
}
