// Stand-in for the WPF Toolkit AutoCompleteBox, written from its callers in this project:
// a text box with a drop-down of its items that completes the typed text from them. It is
// WPF's editable combo box, whose Text, IsDropDownOpen and ItemsSource the callers use.
namespace System.Windows.Controls
{
    public class AutoCompleteBox : ComboBox
    {
        public AutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
            StaysOpenOnEdit = true;
        }
    }
}
