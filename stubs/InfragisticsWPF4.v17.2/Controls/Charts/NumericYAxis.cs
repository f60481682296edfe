// Stand-in for the Infragistics NumericYAxis, written from its callers in this project:
// a vertical axis of numbers of a XamDataChart.
namespace Infragistics.Controls.Charts
{
    public class NumericYAxis : Axis
    {
    }
}
