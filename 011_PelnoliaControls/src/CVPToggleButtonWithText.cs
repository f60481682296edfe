namespace Pelnolia.Controls {
  using System.Windows;
  using System.Windows.Media;

  /// <summary>
  /// This CVPToggleButtonWithText class inherits from the base class ToggleButton indirectly from the base classes ButtonBase, ContentControl, Control, FrameworkElement.
  /// </summary>
  public class CVPToggleButtonWithText : System.Windows.Controls.Primitives.ToggleButton {
    /// <summary>
    /// ImageSource property.
    /// </summary>
    private static readonly DependencyProperty ImageSourceProperty =
    DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(CVPToggleButtonWithText));

    /// <summary>
    /// ContentText property.
    /// </summary>
    private static readonly DependencyProperty ContentTextProperty =
        DependencyProperty.Register("ContentText", typeof(string), typeof(CVPToggleButtonWithText));

    /// <summary>
    /// Gets or sets ImageSource property that defines the image source of the togglebutton.
    /// </summary>
    public ImageSource ImageSource {
      get {
        // A null ImageSource is allowed; the property has no default image.
        return (ImageSource)this.GetValue(ImageSourceProperty);
      }

      set {
        this.SetValue(ImageSourceProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets ContentText property that defines the text content of the togglebutton.
    /// </summary>
    public string ContentText {
      get {
        return (string)this.GetValue(ContentTextProperty);
      }

      set {
        this.SetValue(ContentTextProperty, value);
      }
    }
  }
}
