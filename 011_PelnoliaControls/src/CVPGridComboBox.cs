namespace Pelnolia.Controls {
  using System.Windows;

  /// <summary>
  /// The CVPGridComboBox class represents a custom combobox with partial auto complete features.
  /// </summary>
  [System.ComponentModel.Description("The CVPGridComboBox class represents a custom combobox with partial auto complete features")]
  public class CVPGridComboBox : CVPComboBox {
  }
}
