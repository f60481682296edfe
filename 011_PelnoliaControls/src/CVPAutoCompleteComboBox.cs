using System.Windows.Controls;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Editable combo box that completes the typed text from its items; grid cells use it as an
    /// editor.
    /// </summary>
    public class CVPAutoCompleteComboBox : ComboBox
    {
        public CVPAutoCompleteComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }
    }
}
