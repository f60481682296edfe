using System.Windows.Controls;
using System.Windows;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Interaktionslogik für CVPTextField.xaml
    /// </summary>
    public class CVPTextField : CVPTextBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CVPTextField"/> class.
        /// </summary>
        public CVPTextField()
        {
            // Both scroll bars appear only when the text overflows, and wrapping means horizontal
            // scrolling is needed only for content that cannot wrap.
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextWrapping = TextWrapping.Wrap;
            // Enter and Tab are kept as text in the field instead of moving focus or triggering a
            // default button.
            AcceptsReturn = true;
            AcceptsTab = true;
        }
    }
}
