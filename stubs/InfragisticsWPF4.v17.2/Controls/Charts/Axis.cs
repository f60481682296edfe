// Stand-in for the Infragistics Axis, written from its callers in this project:
// the base of the chart axes of a XamDataChart.
namespace Infragistics.Controls.Charts
{
    using System.Windows.Controls;

    public abstract class Axis : Control
    {
    }
}
