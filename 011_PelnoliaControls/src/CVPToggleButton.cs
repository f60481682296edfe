namespace Pelnolia.Controls {
  using System.Windows;
  using System.Windows.Media;

  ///<summary>
  /// This CVPToggleButton class inherits from the base class ToggleButton indirectly from the base classes ButtonBase, ContentControl, Control, FrameworkElement.
  ///</summary>
  public class CVPToggleButton : System.Windows.Controls.Primitives.ToggleButton {
    /// <summary>
    /// CheckedImageSource dependency Property.
    /// </summary>
    private static readonly DependencyProperty CheckedImageSourceProperty =
        DependencyProperty.Register("CheckedImageSource", typeof(ImageSource), typeof(CVPToggleButton));

    /// <summary>
    /// UnCheckedImageSource dependency Property.
    /// </summary>
    private static readonly DependencyProperty UnCheckedImageSourceProperty =
        DependencyProperty.Register("UnCheckedImageSource", typeof(ImageSource), typeof(CVPToggleButton));

    /// <summary>
    /// Gets or sets a image source of the Checked image of the toggle button.
    /// </summary>
    public ImageSource CheckedImageSource {
      get {
        // There is no default image, so an unset CheckedImageSource returns null.
        return (ImageSource)this.GetValue(CheckedImageSourceProperty);
      }

      set {
        this.SetValue(CheckedImageSourceProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a image source of the UnChecked image of the toggle button.
    /// </summary>
    public ImageSource UnCheckedImageSource {
      get {
        return (ImageSource)this.GetValue(UnCheckedImageSourceProperty);
      }

      set {
        this.SetValue(UnCheckedImageSourceProperty, value);
      }
    }
  }
}
