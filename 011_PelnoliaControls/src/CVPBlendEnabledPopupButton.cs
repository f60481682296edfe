namespace Pelnolia.Controls {
  using System;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Diagnostics.CodeAnalysis;

  using ActiproSoftware.Windows.Controls.Ribbon.Controls;

  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Controls.Primitives;

  /// <summary>
  /// Represents a custom popup button control that can support button blendling.
  /// </summary>
  public class CVPBlendEnabledPopupButton : PopupButton {
    /// <summary>
    /// Indicates if the button is to blend and appear the same as other buttons.
    /// </summary>
    public static readonly DependencyProperty IsBlendProperty = DependencyProperty.Register(
      "IsBlend",
      typeof(bool),
      typeof(CVPBlendEnabledPopupButton),
      new UIPropertyMetadata(false));

    /// <summary>
    /// CancellationTokenSource used to cancel the blend threshold.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;

    /// <summary>
    /// Constructor
    /// </summary>
    public CVPBlendEnabledPopupButton() {
      // The style is looked up by key at construction; if the resource is missing the control
      // keeps its default style rather than failing.
      Style btnStyle = Application.Current.TryFindResource(this.ButtonStyleName) as Style;

      if (btnStyle != null) {
        this.Style = btnStyle;
      }

      // The popup opens to the right of the button with a 5 pixel gap.
      this.PopupPlacement = PlacementMode.Right;
      this.PopupHorizontalOffset = 5;

      this.PreviewMouseDown += this.OnMouseDown;
      this.PreviewMouseUp += this.OnMouseUp;
    }

    /// <summary>
    /// Gets the name of the button style. This defines the appearance of this CVPBlendEnabledPopupButton
    /// </summary>
    protected virtual string ButtonStyleName {
      get {
        return "PELNOLIA_StandardGroupButtonStyle";
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the Blend feature
    /// is enabled.
    /// </summary>
    public bool IsBlend {
      get {
        return (bool)this.GetValue(IsBlendProperty);
      }

      set {
        this.SetValue(IsBlendProperty, value);
      }
    }

    /// <summary>
    /// The threshold after which the popup will blend with the appearance of other popups. If the popup is
    /// clicked before the threshold is reached, it will execute the ClickCommand
    /// </summary>
    protected virtual TimeSpan BlendThreshold {
      get {
        return TimeSpan.FromMilliseconds(300);
      }
    }

    /// <summary>
    /// Executes the click command if it is not null
    /// </summary>
    protected virtual void ExecuteClickCommand() {
      this.Command?.Execute(this.CommandParameter);
    }

    /// <summary>
    /// Construct a delay task and wait for the delay task to complete before opening the popup.
    /// If the user clicks the button, cancel the delay task to prevent the popup to be opened.
    /// </summary>
    /// <param name="sender">the CVPBlendEnabledPopupButton.</param>
    /// <param name="e">The parameter is not used.</param>
    private async void OnMouseDown(object sender, MouseButtonEventArgs e) {
      // Only presses aimed at the button itself start the hold timer; presses from child content
      // or with blending off follow the base popup behaviour.
      if (!this.IsBlend ||
          !object.Equals(e.Source, this)) {
        return;
      }

      // Handling the press stops the base PopupButton from opening the popup straight away.
      e.Handled = true;

      // A fresh token source per press ties each delay to the mouse-up that follows it.
      this._cancellationTokenSource = new CancellationTokenSource();

      try {
        // Delay execution
        await Task.Delay(this.BlendThreshold, this._cancellationTokenSource.Token).ConfigureAwait(true);
      } catch (TaskCanceledException) {
        // Awaiting a canceled task throws TaskCanceledException.
        this.ExecuteClickCommand();
        // A release inside the threshold cancels the delay, so the press counts as a click and the
        // popup stays closed.
        return;
      }

      // Reached only when the button was held for the whole threshold (300 ms by default).
      this.IsPopupOpen = true;
    }

    /// <summary>
    /// Prevent the popup to be displayed.
    /// Once the delay task is cancelled an exception is thrown in the delay task, and the
    /// execution flow will bypass showing the popup.
    /// </summary>
    /// <param name="sender">The CVPBlendEnabledPopupButton.</param>
    /// <param name="e">The parameter is not used.</param>
    private void OnMouseUp(object sender, MouseButtonEventArgs e) {
      if (!this.IsBlend ||
         !object.Equals(e.Source, this)) {
        return;
      }

      e.Handled = true;
      // Cancelling ends the pending delay in OnMouseDown; if no press started one, the null check
      // makes this a no-op.
      this._cancellationTokenSource?.Cancel();
    }
  }
}
