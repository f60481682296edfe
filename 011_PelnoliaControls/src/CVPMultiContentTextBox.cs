/*
 * Text box that can carry extra elements on its left and right. The constructor applies the style
 * stored under StyleItemKey when that resource exists. LeftContent and RightContent only store
 * elements, so where they appear depends on that style's template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelnolia.Controls
{
    public class CVPMultiContentTextBox : CVPTextBox
    {
        public CVPMultiContentTextBox() : base()
        {
            // The key constant is declared at the end of the class; a missing resource leaves the
            // inherited style in place.
            object tryStyle = Application.Current.TryFindResource(StyleItemKey);
            if (tryStyle != null)
                Style = (Style)tryStyle;
        }

        public FrameworkElement LeftContent
        {
            get { return (FrameworkElement)GetValue(LeftContentProperty); }
            set { SetValue(LeftContentProperty, value); }
        }

        public static readonly DependencyProperty LeftContentProperty =
            DependencyProperty.Register("LeftContent", typeof(FrameworkElement), typeof(CVPMultiContentTextBox), new PropertyMetadata(null));

        public FrameworkElement RightContent
        {
            get { return (FrameworkElement)GetValue(RightContentProperty); }
            set { SetValue(RightContentProperty, value); }
        }

        public static readonly DependencyProperty RightContentProperty =
            DependencyProperty.Register("RightContent", typeof(FrameworkElement), typeof(CVPMultiContentTextBox), new PropertyMetadata(null));

        private const string StyleItemKey = "PELNOLIA_MultiContentTextBoxStyle";
    }
}
