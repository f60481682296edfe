namespace Pelnolia.Controls {
  using System;
  using System.Net;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Pelnolia.VPSystem.VPTypes.BaseTypes;

  /// <summary>
  /// CVPIpAddressTextBox class is used to verify input values and ensure the correct IP address is entered
  /// </summary>
  public partial class CVPIpAddressTextBox {
    /// <summary>
    /// The identifier object for the CVPIpAddressTextBox IpAddress dependency property.
    /// </summary>
    public static readonly DependencyProperty AddressProperty =
        DependencyProperty.Register("Address", typeof(string), typeof(CVPIpAddressTextBox), new FrameworkPropertyMetadata(PropertyChangedCallback) { BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });

    /// <summary>
    /// A Boolean value indicating whether the text was modified internally (i.e., by typing in the text box) or externally (i.e., by setting the Text property).
    /// </summary>
    private bool _internalTextChange;

    /// <summary>
    /// A Boolean value indicating whether a text was modified externally via the control initializer (i.e., by setting the Address).
    /// </summary>
    private bool _initalTextChange;

    /// <summary>
    /// The flag to check if user clicks on a textbox.
    /// </summary>
    private bool _mouseDownOnTextBox;

    /// <summary>
    /// Initializes a new instance of the CVPIpAddressTextBox class
    /// </summary>
    public CVPIpAddressTextBox() {
      this.InitializeComponent();

      // Pasting is intercepted on every part box so a whole address pasted into any box fills all
      // four.
      DataObject.AddPastingHandler(this.FirstBox, this.OnPaste);
      DataObject.AddPastingHandler(this.SecondBox, this.OnPaste);
      DataObject.AddPastingHandler(this.ThirdBox, this.OnPaste);
      DataObject.AddPastingHandler(this.FourthBox, this.OnPaste);
    }

    /// <summary>
    /// Contains the IP Address entered or displayed in the control in text form.
    /// </summary>
    public string Address {
      get {
        return (string)this.GetValue(AddressProperty);
      }
      set {
        this.SetValue(AddressProperty, value);
      }
    }

    /// <summary>
    /// Property changed callback.  
    /// </summary>
    /// <param name="dependencyObject">Object changed.</param>
    /// <param name="eventArgs">Event args.</param>
    private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs) {
      CVPIpAddressTextBox cvpIpAddressTextBox = (CVPIpAddressTextBox)dependencyObject;

      // Changes that came from typing in the boxes are not pushed back into the boxes, which would
      // reset the caret and loop through TextChanged.
      if (cvpIpAddressTextBox._internalTextChange) {
        return;
      }

      // This flag makes HandleTextChange accept the four box writes below without validation or
      // focus moves.
      cvpIpAddressTextBox._initalTextChange = true;

      if (VPIpAddress.TryParse(cvpIpAddressTextBox.Address, out IPAddress iPAddress)) {
        // Update accordingly
        string[] parts = iPAddress.ToString().Split('.');
        // Only a dotted four-part form is copied in; a value that parses to any other form leaves
        // the boxes unchanged.
        if (parts.Length == 4) {
          cvpIpAddressTextBox.FirstBox.Text = parts[0];
          cvpIpAddressTextBox.SecondBox.Text = parts[1];
          cvpIpAddressTextBox.ThirdBox.Text = parts[2];
          cvpIpAddressTextBox.FourthBox.Text = parts[3];
        }
      } else if (string.IsNullOrEmpty(cvpIpAddressTextBox.Address)) {
        cvpIpAddressTextBox.FirstBox.Text = string.Empty;
        cvpIpAddressTextBox.SecondBox.Text = string.Empty;
        cvpIpAddressTextBox.ThirdBox.Text = string.Empty;
        cvpIpAddressTextBox.FourthBox.Text = string.Empty;
      }

      cvpIpAddressTextBox._initalTextChange = false;
    }

    private void OnPaste(object sender, DataObjectPastingEventArgs e) {
      // Non-text data is refused outright.
      if (!e.DataObject.GetDataPresent(DataFormats.Text)) {
        e.CancelCommand();
        return;
      }

      string data = Convert.ToString(e.DataObject.GetData(DataFormats.Text));

      if (VPIpAddress.TryParse(data, out IPAddress validatedIpAddress)) {
        string[] dataParsedWithDots = data.Split('.');

        switch (dataParsedWithDots.Length) {
          // A single-part text that still parses is let through, pasting into the focused box as a
          // normal paste.
          case 1:
            return;

          case 4:
            this.FirstBox.Text = dataParsedWithDots[0];
            this.SecondBox.Text = dataParsedWithDots[1];
            this.ThirdBox.Text = dataParsedWithDots[2];
            this.FourthBox.Text = dataParsedWithDots[3];
            break;
        }
      }

      // Every other case, including a four-part address already copied into the boxes, cancels the
      // paste so the raw text is not inserted into the focused box.
      e.CancelCommand();
    }

    /// <summary>
    /// Handles the event when a key is pressed down while focused in the first IP Address Text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void FirstByte_PreviewKeyDown(object sender, KeyEventArgs e) {
      this.CheckJumpRight(this.FirstBox, this.SecondBox, e);
    }

    /// <summary>
    /// Handles the event when a key is pressed down while focused in the second IP Address Text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void SecondByte_PreviewKeyDown(object sender, KeyEventArgs e) {
      // Right navigation is checked first; when it reports a key as dealt with, the left checks
      // are skipped.
      if (this.CheckJumpRight(this.SecondBox, this.ThirdBox, e)) {
        return;
      }

      this.CheckJumpLeft(this.SecondBox, this.FirstBox, e);
    }

    /// <summary>
    /// Handles the event when a key is pressed down while focused in the third IP Address Text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void ThirdByte_PreviewKeyDown(object sender, KeyEventArgs e) {
      if (this.CheckJumpRight(this.ThirdBox, this.FourthBox, e)) {
        return;
      }

      this.CheckJumpLeft(this.ThirdBox, this.SecondBox, e);
    }

    /// <summary>
    /// Handles the event when a key is pressed down while focused in the Fourth IP Address Text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void FourthByte_PreviewKeyDown(object sender, KeyEventArgs e) {
      this.CheckJumpLeft(this.FourthBox, this.ThirdBox, e);

      // The fourth box has no right neighbour, so Space is swallowed here instead of jumping.
      if (e.Key == Key.Space) {
        e.Handled = true;
      }
    }

    /// <summary>
    /// Handles the event when a key is pressed in a text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void FirstByte_PreviewTextInput(object sender, TextCompositionEventArgs e) {
      this.HandleTextInput(this.FirstBox, this.SecondBox, e);
    }

    /// <summary>
    /// Handles the event when a key is pressed in a text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void SecondByte_PreviewTextInput(object sender, TextCompositionEventArgs e) {
      this.HandleTextInput(this.SecondBox, this.ThirdBox, e);
    }

    /// <summary>
    /// Handles the event when a key is pressed in a text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void ThirdByte_PreviewTextInput(object sender, TextCompositionEventArgs e) {
      this.HandleTextInput(this.ThirdBox, this.FourthBox, e);
    }

    /// <summary>
    /// Handles the event when a key is pressed in a text box.
    /// </summary>
    /// <param name="sender">
    /// Object sender.
    /// </param>
    /// <param name="e">
    /// Key Pressed event args.
    /// </param>
    private void FourthByte_PreviewTextInput(object sender, TextCompositionEventArgs e) {
      // The fourth box passes itself as its neighbour; HandleTextInput never moves focus from it.
      this.HandleTextInput(this.FourthBox, this.FourthBox, e);
    }

    private void FirstByte_TextChanged(object sender, TextChangedEventArgs e) {
      if (this.HandleTextChange(this.FirstBox, this.SecondBox)) {
        this.FirstBoxPreviousText = this.FirstBox.Text;
        return;
      }

      // Rejected text, such as "256", is rolled back to the last accepted value with the caret at
      // the end.
      this.FirstBox.Text = this.FirstBoxPreviousText;
      this.FirstBox.CaretIndex = this.FirstBox.Text.Length;
      this.FirstBox.Focus();
    }

    private void SecondByte_TextChanged(object sender, TextChangedEventArgs e) {
      if (this.HandleTextChange(this.SecondBox, this.ThirdBox)) {
        this.SecondBoxPreviousText = this.SecondBox.Text;
        return;
      }

      this.SecondBox.Text = this.SecondBoxPreviousText;
      this.SecondBox.CaretIndex = this.SecondBox.Text.Length;
      this.SecondBox.Focus();
    }

    private void ThirdByte_TextChanged(object sender, TextChangedEventArgs e) {
      if (this.HandleTextChange(this.ThirdBox, this.FourthBox)) {
        this.ThirdBoxPreviousText = this.ThirdBox.Text;
        return;
      }

      this.ThirdBox.Text = this.ThirdBoxPreviousText;
      this.ThirdBox.CaretIndex = this.ThirdBox.Text.Length;
      this.ThirdBox.Focus();
    }

    private void FourthByte_TextChanged(object sender, TextChangedEventArgs e) {
      if (this.HandleTextChange(this.FourthBox, this.FourthBox)) {
        this.FourthBoxPreviousText = this.FourthBox.Text;
        return;
      }

      this.FourthBox.Text = this.FourthBoxPreviousText;
      this.FourthBox.CaretIndex = this.FourthBox.Text.Length;
      this.FourthBox.Focus();
    }

    /// <summary>
    /// Previous text value of the first byte of the IP Address.
    /// </summary>
    private string FirstBoxPreviousText {
      get; set;
    }

    /// <summary>
    /// Previous text value of the second byte of the IP Address.
    /// </summary>
    private string SecondBoxPreviousText {
      get; set;
    }

    /// <summary>
    /// Previous text value of the third byte of the IP Address.
    /// </summary>
    private string ThirdBoxPreviousText {
      get; set;
    }

    /// <summary>
    /// Previous text value of the fourth byte of the IP Address.
    /// </summary>
    private string FourthBoxPreviousText {
      get; set;
    }

    /// <summary>
    /// Handles the mouse down event.
    /// </summary>
    /// <param name="sender">Object sender.</param>
    /// <param name="e">Event args.</param>
    private void TextBox_MouseDown(object sender, MouseButtonEventArgs e) {
      if (e.MouseDevice.LeftButton == MouseButtonState.Pressed) {
        if (sender is TextBox textBox) {
          // A mouse press records itself so the following GotFocus does not select all text and
          // overwrite the clicked position.
          textBox.CaretIndex = 0;
          this._mouseDownOnTextBox = true;
        }
      }
    }

    /// <summary>
    /// Handles the textbox Got Focus event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event args.</param>
    private void TextBox_OnGotFocus(object sender, RoutedEventArgs e) {
      // Focus by click keeps the caret; focus by keyboard or by code selects the whole part for
      // overtyping.
      if (this._mouseDownOnTextBox) {
        this._mouseDownOnTextBox = false;
        return;
      }

      (sender as TextBox)?.SelectAll();
    }

    /// <summary>
    /// Handles the textbox Lost keyboard focus event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The Event args.</param>
    private void TextBox_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      // Leading zeros are stripped when leaving a box; "007" becomes "7" and "000" becomes "0".
      // Single characters, including "0", are left as they are.
      if (sender is TextBox textBox && textBox.Text.Length != 1) {
        string temp = textBox.Text.TrimStart('0');

        if (!temp.Equals(textBox.Text)) {
          textBox.Text = string.IsNullOrEmpty(temp) ? "0" : temp;
        }
      }
    }

    /// <summary>
    /// Jump to the right neighbor textbox if the right key is pressed while the caret is at end of input
    /// when backspace is pressed while the caret is at the beginning of the input box,
    /// or a . is typed while in any spot
    /// </summary>
    /// <param name="rightNeighborBox">The right neighbor text box.</param>
    /// <param name="e">The Key Event Args.</param>
    private void JumpRight(TextBox rightNeighborBox, KeyEventArgs e) {
      rightNeighborBox.Focus();
      rightNeighborBox.CaretIndex = 0;
      e.Handled = true;
    }

    /// <summary>
    /// Jump to the left neighbor textbox if the (key is pressed while the caret is at end of the input
    /// when backspace is pressed while the caret is at the beginning of the input box,
    /// </summary>
    /// <param name="leftNeighborBox">The left neighbor text box.</param>
    /// <param name="e">The Key Event Args.</param>
    private static void JumpLeft(TextBox leftNeighborBox, KeyEventArgs e) {
      leftNeighborBox.Focus();

      if (leftNeighborBox.Text != string.Empty) {
        leftNeighborBox.CaretIndex = leftNeighborBox.Text.Length;
      }

      e.Handled = true;
    }

    /// <summary>
    /// Checks and jumps to the right neighbor textbox based on factors.
    /// </summary>
    /// <param name="currentBox">The current Textbox.</param>
    /// <param name="rightNeighborBox">the right neighbor text box.</param>
    /// <param name="e">the Key Event Args.</param>
    /// <returns>
    /// True if jumped, false otherwise.
    /// </returns>
    private bool CheckJumpRight(TextBox currentBox, TextBox rightNeighborBox, KeyEventArgs e) {
      switch (e.Key) {
        case Key.Right:
          // Right always reports handled, but jumps only when the caret is at the end or the box
          // is empty; otherwise the caret moves within the box.
          if (currentBox.CaretIndex == currentBox.Text.Length || currentBox.Text == string.Empty) {
            this.JumpRight(rightNeighborBox, e);
          }
          return true;

        case Key.Space:
        case Key.Decimal:
        case Key.OemPeriod:
          // Space and both period keys act as separators: they move on and select the next part so
          // it can be overtyped.
          this.JumpRight(rightNeighborBox, e);
          rightNeighborBox.SelectAll();
          return true;
      }

      return false;
    }

    /// <summary>
    /// Checks and jumps to the left neighbor textbox based on factors.
    /// </summary>
    /// <param name="currentBox">The current Textbox.</param>
    /// <param name="leftNeighborBox">the left neighbor text box.</param>
    /// <param name="e">the Key Event Args.</param>
    private void CheckJumpLeft(TextBox currentBox, TextBox leftNeighborBox, KeyEventArgs e) {
      switch (e.Key) {
        case Key.Back:
          if (currentBox.CaretIndex == 0 || currentBox.Text == string.Empty) {
            // With a selection, Backspace deletes the selection instead of jumping.
            if (currentBox.SelectionLength == 0) {
              JumpLeft(leftNeighborBox, e);
            }
          }

          break;

        case Key.Left:
          if (currentBox.CaretIndex == 0 || currentBox.Text == string.Empty) {
            JumpLeft(leftNeighborBox, e);
          }
          break;
      }
    }

    /// <summary>
    /// Handles key presses restricting correct IP address entry.
    /// </summary>
    /// <param name="currentBox">The current Textbox.</param>
    /// <param name="rightNeighborBox">the right neighbor text box.</param>
    /// <param name="e">the Key Event Args.</param>
    private void HandleTextInput(TextBox currentBox, TextBox rightNeighborBox, TextCompositionEventArgs e) {
      // Check if it is a number
      if (e.Text.Length != 1 || !char.IsDigit(e.Text[0])) {
        e.Handled = true;
        return;
      }

      // A full three-digit part rejects more digits unless some text is selected to replace; the
      // digit is dropped and focus moves on.
      if (currentBox.Text.Length == 3) {
        if (currentBox.SelectionLength == 0) {
          e.Handled = true;

          // toggles focus in the next byte box.
          if (!ReferenceEquals(currentBox, this.FourthBox)) {
            rightNeighborBox.Focus();
            rightNeighborBox.SelectAll();
          }
        }
      }
    }

    /// <summary>
    /// Handles the text change event 
    /// </summary>
    /// <param name="currentBox">The current Textbox.</param>
    /// <param name="rightNeighborBox">The right neighbor text box.</param>
    /// <returns>True if success, false otherwise.</returns>
    private bool HandleTextChange(TextBox currentBox, TextBox rightNeighborBox) {
      if (this._initalTextChange) {
        return true;
      }

      // Only complete three-digit parts are range-checked; Convert.ToByte fails above 255, so
      // "256" is rejected.
      if (currentBox.Text.Length == 3) {
        byte number;

        try {
          number = Convert.ToByte(currentBox.Text);
        } catch (Exception ex) when (ex is FormatException || ex is OverflowException) {
          // If the text is not a number between 0 and 255, Convert.ToByte will throw an exception
          // and fail to convert.
          return false;
        }

        // The fourth box has no right neighbor to move to.
        if (currentBox.CaretIndex != 2 && !ReferenceEquals(currentBox, this.FourthBox)) {
          rightNeighborBox.CaretIndex = rightNeighborBox.Text.Length;
          rightNeighborBox.SelectAll();
          rightNeighborBox.Focus();
        }
      }

      // The flag stops PropertyChangedCallback from writing the composed address back into the
      // boxes.
      this._internalTextChange = true;
      // The address is composed even while parts are empty or partial, so bound sources may
      // receive values such as "192..1.".
      this.Address = $"{this.FirstBox.Text}.{this.SecondBox.Text}.{this.ThirdBox.Text}.{this.FourthBox.Text}";
      this._internalTextChange = false;
      return true;
    }
  }
}
