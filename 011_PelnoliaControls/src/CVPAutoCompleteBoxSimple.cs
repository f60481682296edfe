namespace Pelnolia.Controls {
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;

  /// <summary>
  /// This custom <seealso cref="AutoCompleteBox"/> can update its text binding source when enter is pressed
  /// or when the keyboard focus is lost.
  /// </summary>
  public class CVPAutoCompleteBoxSimple : AutoCompleteBox {
    /// <summary>
    /// Register a DependencyProperty with the specified property name,
    /// owner type, and metadata.
    /// Set the functionality for when if enter is pressed the textbox source updates.
    /// </summary>
    internal static readonly DependencyProperty UpdatePropertySourceWhenEnterPressedProperty =
        DependencyProperty.RegisterAttached(
            "UpdatePropertySourceWhenEnterPressed", typeof(bool), typeof(CVPAutoCompleteBoxSimple),
            new FrameworkPropertyMetadata(false, UpdatePropertySourceWhenEnterPressedChanged));

    /// <summary>
    /// Register a DependencyProperty with the specified property name,
    /// owner type, and metadata.
    /// Set the functionality for when the textbox source updates when the keyboard focus is lost.
    /// </summary>
    internal static readonly DependencyProperty UpdatePropertySourceWhenLostKeyboardFocusProperty =
        DependencyProperty.RegisterAttached(
            "UpdatePropertySourceWhenLostKeyboardFocus", typeof(bool), typeof(CVPAutoCompleteBoxSimple),
            new FrameworkPropertyMetadata(false, UpdatePropertySourceWhenLostKeyboardFocusChanged));

    /// <summary>
    /// Gets the UpdatePropertySourceWhenEnterPressed
    /// dependency property value associated with the specified element.
    /// </summary>
    /// <param name="element">
    /// The element whose <see
    /// cref="UpdatePropertySourceWhenEnterPressedProperty"/>
    /// property value is queried.
    /// </param>
    /// <returns>
    /// The dependency property value of <see
    /// cref="UpdatePropertySourceWhenEnterPressedProperty"/>.
    /// </returns>
    public static bool GetUpdatePropertySourceWhenEnterPressed(UIElement element) =>
        (bool)element.GetValue(UpdatePropertySourceWhenEnterPressedProperty);

    /// <summary>
    /// Sets the UpdatePropertySourceWhenEnterPressed dependency property value
    /// associated with the specified element.
    /// </summary>
    /// <param name="element">
    /// The element whose <see
    /// cref="UpdatePropertySourceWhenEnterPressedProperty"/>
    /// property value is queried.
    /// </param>
    /// <param name="value">
    /// The value to set.
    /// </param>
    public static void SetUpdatePropertySourceWhenEnterPressed(UIElement element, bool value) =>
        element.SetValue(UpdatePropertySourceWhenEnterPressedProperty, value);

    /// <summary>
    /// Handler for property changed event.
    /// </summary>
    /// <param name="sender">
    /// The instance of CVPAutoCompleteBoxSimple class.
    /// </param>
    /// <param name="args">
    /// DependencyPropertyChangedEventArgs.
    /// </param>
    [SuppressMessage("FxCop", "CA1801", Justification = "args is needed otherwise compiler will issue compile error")]
    private static void UpdatePropertySourceWhenEnterPressedChanged(
        DependencyObject sender,
        DependencyPropertyChangedEventArgs args) {
      // Only elements that expose keyboard events can take the handler; any other dependency
      // object is left untouched.
      UIElement uiElement = sender as UIElement;

      if (uiElement == null) {
        return;
      }

      // The old value of a bool property is boxed and never null, so the handler is always removed
      // first; this keeps a true-to-true reassignment from subscribing twice.
      if (args.OldValue != null) {
        uiElement.PreviewKeyDown -= SubmitTextBoxPreviewKeyDown;
      }

      // The handler is attached only when the new value is true; setting false leaves the element
      // unsubscribed.
      if (args.NewValue != null && (bool)args.NewValue) {
        uiElement.PreviewKeyDown += SubmitTextBoxPreviewKeyDown;
      }
    }

    /// <summary>
    /// Handler for the PreviewKeyDown event.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// KeyEventArgs.
    /// </param>
    private static void SubmitTextBoxPreviewKeyDown(object sender, KeyEventArgs e) {
      // Only Return commits; every other key passes through unhandled so normal typing and
      // navigation still work.
      if (e.Key != Key.Return) {
        return;
      }

      DependencyObject dependencyObject = sender as DependencyObject;

      if (dependencyObject == null) {
        return;
      }

      // The drop-down is closed before the source is pushed, so Enter both dismisses the
      // suggestion list and commits the current text.
      CVPAutoCompleteBoxSimple cvpAutoCompleteBox = sender as CVPAutoCompleteBoxSimple;
      if (cvpAutoCompleteBox != null && cvpAutoCompleteBox.IsDropDownOpen) {
        cvpAutoCompleteBox.IsDropDownOpen = false;
      }

      // TextProperty is the inherited AutoCompleteBox text property; when Text has no binding the
      // expression is null and nothing is written.
      var expression = BindingOperations.GetBindingExpressionBase(dependencyObject, TextProperty);

      expression?.UpdateSource();

      // Marking Enter handled stops it from reaching the control's own key handling or an
      // enclosing default button.
      e.Handled = true;
    }

    /// <summary>
    /// Gets the UpdatePropertySourceWhenLostKeyboardFocus
    /// dependency property value associated with the specified element.
    /// </summary>
    /// <param name="element">
    /// The element whose <see
    /// cref="UpdatePropertySourceWhenLostKeyboardFocusProperty"/>
    /// property value is queried.
    /// </param>
    /// <returns>
    /// The dependency property value of <see
    /// cref="UpdatePropertySourceWhenLostKeyboardFocusProperty"/>.
    /// </returns>
    public static bool GetUpdatePropertySourceWhenLostKeyboardFocus(UIElement element) =>
        (bool)element.GetValue(UpdatePropertySourceWhenLostKeyboardFocusProperty);

    /// <summary>
    /// Sets the UpdatePropertySourceWhenLostKeyboardFocus dependency property value
    /// associated with the specified element.
    /// </summary>
    /// <param name="element">
    /// The element whose <see
    /// cref="UpdatePropertySourceWhenLostKeyboardFocusProperty"/>
    /// property value is queried.
    /// </param>
    /// <param name="value">
    /// The value to set.
    /// </param>
    public static void SetUpdatePropertySourceWhenLostKeyboardFocus(UIElement element, bool value) =>
        element.SetValue(UpdatePropertySourceWhenLostKeyboardFocusProperty, value);

    /// <summary>
    /// Handler for property value changes.
    /// </summary>
    /// <param name="sender">
    /// The CvpAutoCompleteBoxSimple object.
    /// </param>
    /// <param name="args">
    /// The property value.
    /// </param>
    [SuppressMessage("FxCop", "CA1801", Justification = "args is needed otherwise compiler will issue compile error")]
    private static void UpdatePropertySourceWhenLostKeyboardFocusChanged(
        DependencyObject sender,
        DependencyPropertyChangedEventArgs args) {
      // Same subscription rule as the Enter property: remove unconditionally, then add only when
      // the new value is true.
      UIElement uiElement = sender as UIElement;

      if (uiElement == null) {
        return;
      }

      if (args.OldValue != null) {
        uiElement.LostKeyboardFocus -= SubmitTextBoxLostKeyboardFocus;
      }

      if (args.NewValue != null && (bool)args.NewValue) {
        uiElement.LostKeyboardFocus += SubmitTextBoxLostKeyboardFocus;
      }
    }

    /// <summary>
    /// Handler for the LostKeyboardFocus event.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// KeyboardFocusChangedEventArgs.
    /// </param>
    private static void SubmitTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      DependencyObject dependencyObject = sender as DependencyObject;

      if (dependencyObject == null) {
        return;
      }

      // While the drop-down is open, focus moving into the suggestion list must not commit
      // half-typed text, so the update is skipped.
      CVPAutoCompleteBoxSimple cvpAutoCompleteBox = sender as CVPAutoCompleteBoxSimple;
      if (cvpAutoCompleteBox != null && cvpAutoCompleteBox.IsDropDownOpen) {
        return;
      }

      var expression = BindingOperations.GetBindingExpressionBase(dependencyObject, TextProperty);

      expression?.UpdateSource();
    }
  }
}
