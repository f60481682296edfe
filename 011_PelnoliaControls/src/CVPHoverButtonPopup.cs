namespace Pelnolia.Controls {
  using System.Windows;

  /// <summary>
  /// Represents a hover button which can act like a popup.
  /// </summary>
  public class CVPHoverButtonPopup : CVPHoverButton {
    /// <summary>
    /// The button style key.
    /// </summary>
    private const string ButtonStyle = "PELNOLIA_HoverButtonPopupStyle";

    /// <summary>
    /// Constructor.
    /// </summary>
    public CVPHoverButtonPopup() {
      // If the style key is missing from application resources, the inherited style is kept.
      var style = Application.Current.TryFindResource(ButtonStyle);

      if (style != null) {
        this.Style = (Style)style;
      }
    }
  }
}
