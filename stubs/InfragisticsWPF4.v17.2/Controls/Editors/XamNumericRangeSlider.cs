// Stand-in for the Infragistics XamNumericRangeSlider, written from its callers in this project:
// a plain WPF slider that shows a selection range (SelectionStart to SelectionEnd).
namespace Infragistics.Controls.Editors
{
    using System.Windows.Controls;

    public class XamNumericRangeSlider : Slider
    {
        public XamNumericRangeSlider()
        {
            IsSelectionRangeEnabled = true;
        }
    }
}
