// Stand-in for the Infragistics ribbon ToggleButtonTool, written from its callers in this project:
// a plain WPF toggle button (Content, IsChecked, Click).
namespace Infragistics.Windows.Ribbon
{
    using System.Windows.Controls.Primitives;

    public class ToggleButtonTool : ToggleButton
    {
    }
}
