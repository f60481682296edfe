namespace Pelnolia.Controls {
  /// <summary>
  /// This CVPLabel class inherits from the base class Label indirectly from the base classes ContentControl, Control, FrameworkElement, UIElement.
  /// </summary>
  public class CVPLabel : System.Windows.Controls.Label {
  }
}
