/*
 * Dialog button with a light gray one-pixel border and an InnerContent property carrying an extra
 * UIElement. It is restyled from the hover-button resource when the application defines that
 * resource.
 */
using System.Windows;
using System.Windows.Media;

namespace Pelnolia.Controls
{
    public class CVPHoverButton : CVPDialogButton
    {
        #region Constants

        private const string ButtonStyle = "PELNOLIA_HoverButtonStyle";

        #endregion Constants

        #region Members

        public static readonly DependencyProperty InnerContentProperty = DependencyProperty.Register(nameof(InnerContent), typeof(UIElement), typeof(CVPHoverButton));

        #endregion Members

        #region Properties

        public UIElement InnerContent
        {
            get { return (UIElement) GetValue(InnerContentProperty); }
            set { SetValue(InnerContentProperty, value); }
        }

        #endregion Properties

        #region (De)Initialization

        public CVPHoverButton()
        {
            // These are local values, which outrank style setters, so the border stays even if the
            // hover style sets its own.
            BorderBrush = Brushes.LightGray;
            BorderThickness = new Thickness(1);

            object buttonStyle = Application.Current.TryFindResource(ButtonStyle);
            if (buttonStyle != null)
            {
                Style = (Style) buttonStyle;
            }
        }

        #endregion (De)Initialization
    }
}
