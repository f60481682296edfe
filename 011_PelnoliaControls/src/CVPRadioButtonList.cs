using System.Windows;
using ActiproSoftware.Windows.Controls;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Extends the <see cref="RadioButtonList"/> with the application style.
    /// </summary>
    public class CVPRadioButtonList : RadioButtonList
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CVPRadioButtonList()
        {
            // The list takes the application style only when the resource key is found.
            object tryStyle = Application.Current.TryFindResource("CVPRadioButtonListStyle");

            if (tryStyle != null)
                this.Style = (Style)tryStyle;
        }
    }
}
