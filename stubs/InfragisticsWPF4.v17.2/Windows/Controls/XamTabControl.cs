// Stand-in for the Infragistics XamTabControl, written from its callers in this project:
// a plain WPF tab control.
namespace Infragistics.Windows.Controls
{
    using System.Windows.Controls;

    public class XamTabControl : TabControl
    {
    }
}
