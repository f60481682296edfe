// Stand-in for the Infragistics XamNumericSlider, written from its callers in this project:
// a plain WPF slider.
namespace Infragistics.Controls.Editors
{
    using System.Windows.Controls;

    public class XamNumericSlider : Slider
    {
    }
}
