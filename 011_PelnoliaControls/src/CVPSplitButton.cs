namespace Pelnolia.Controls {
  /// <summary>
  /// This CVPSplitButton class inherits from the base class SplitButton indirectly from the base classes PopupButton, ToggleButton, ButtonBase, ContentControl, Control, FrameworkElement.
  /// </summary>
  public class CVPSplitButton : ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton {
  }
}
