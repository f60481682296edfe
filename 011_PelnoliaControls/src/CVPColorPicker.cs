namespace Pelnolia.Controls {
  using System;
  using System.Runtime.InteropServices;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Media;

  /// <summary>
  /// Custom colour picker.
  /// </summary>
  public class CVPColorPicker : CVPButton {
    /// <summary>
    /// Identifies the SelectedColorProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
        "SelectedColor", typeof(Color), typeof(CVPColorPicker),
        new PropertyMetadata(default(Color), SelectedColorPropertyChangedCallback));

    /// <summary>
    /// control to grab pixel colour is currently being held down.
    /// </summary>
    private bool _isGrabbing;

    /// <summary>
    /// Stores current mouse cursor so it can be restored after grabbing a colour.
    /// </summary>
    private Cursor _oldCursor;

    /// <summary>
    /// A type safe event handler invoked when current colour has changed.
    /// </summary>
    public event EventHandler SelectedColorChanged;

    /// <summary>
    /// Gets or sets The colour that has been selected.
    /// </summary>
    public Color SelectedColor {
      get {
        return (Color)this.GetValue(SelectedColorProperty);
      }

      set {
        this.SetValue(SelectedColorProperty, value);

        // SelectedColorChanged is raised by the property changed callback, which runs only on a
        // real change, so setting the same colour again raises nothing.
      }
    }

    /// <summary>
    /// Gets a handle for the entire windows desktop.
    /// </summary>
    /// <returns>
    /// desktop window handle.
    /// </returns>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr GetDesktopWindow();

    /// <summary>
    /// Gets a handle to the device context that contains colour.
    /// </summary>
    /// <param name="window">
    /// desktop window handle.
    /// </param>
    /// <returns>
    /// Device context that contains colour.
    /// </returns>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr GetWindowDC(IntPtr window);

    /// <summary>
    /// Gets the red, green and blue (RGB) colour value of the pixel at the specified coordinates.
    /// </summary>
    /// <param name="dc">
    /// winapi device context.
    /// </param>
    /// <param name="x">
    /// x-coordinate of the pixel to be retrieved.
    /// </param>
    /// <param name="y">
    /// y-coordinate of the pixel to be retrieved.
    /// </param>
    /// <returns>
    /// The colour value of the pixel at the given coordinates.
    /// </returns>
    [DllImport("gdi32.dll", SetLastError = true)]
    public static extern uint GetPixel(IntPtr dc, int x, int y);

    /// <summary>
    /// Releases the device context.
    /// </summary>
    /// <param name="window">
    /// desktop window handle.
    /// </param>
    /// <param name="dc">
    /// component of windows winapi.
    /// </param>
    /// <returns>
    /// Nonzero if the device context was released.
    /// </returns>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern int ReleaseDC(IntPtr window, IntPtr dc);

    /// <summary>
    /// Handler for colour property changes.
    /// </summary>
    /// <param name="dependencyObject">
    /// Instance of CVPColorPicker.
    /// </param>
    /// <param name="eventArgs">
    /// DependencyPropertyChangedEventArgs.
    /// </param>
    private static void SelectedColorPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs) {
      CVPColorPicker cvpColorPicker = dependencyObject as CVPColorPicker;
      if (cvpColorPicker == null) {
        return;
      }

      // This raises SelectedColorChanged whether the property is changed by binding, SetValue or
      // the CLR setter.
      cvpColorPicker.SelectedColorChanged?.Invoke(cvpColorPicker, null);
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.UIElement.LostMouseCapture"/> routed
    /// event by using the event data that is provided.
    /// </summary>
    /// <param name="e">
    /// A <see cref="T:System.Windows.Input.MouseEventArgs"/> that contains
    /// the event data.
    /// </param>
    protected override void OnLostMouseCapture(System.Windows.Input.MouseEventArgs e) {
      base.OnLostMouseCapture(e);

      // If capture is taken away while picking, for example by another window, pick mode is left
      // and the cursor restored without choosing a colour.
      if (this._isGrabbing) {
        this._isGrabbing = false;
        this.ExitColorPickMode();
      }
    }

    /// <summary>
    /// Invoked when an unhandled MouseDown attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
    /// </summary>
    /// <param name="e">The MouseButtonEventArgs that contains the event data. The event data reports that the mouse button was pressed.</param>
    protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e) {
      base.OnMouseDown(e);
      if (this._isGrabbing) {
        // The click position is converted to screen coordinates because the pixel is read from the
        // whole desktop, not from this control.
        Point positionInScreen = this.PointToScreen(e.GetPosition(this));
        this.SelectedColor = GetColorAt((int)positionInScreen.X, (int)positionInScreen.Y);

        this._isGrabbing = false;
        this.ExitColorPickMode();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Raises the MouseUp routed event by using the event data that is provided.
    /// </summary>
    /// <param name="e">
    /// Provides mouse button event data for the
    /// CVPColorPicker.MouseUp
    /// routed event.
    /// </param>
    protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e) {
      base.OnMouseUp(e);

      // Releasing the button starts pick mode; the next mouse down, wherever it lands while
      // captured, samples the colour under it.
      this._isGrabbing = true;
      this.EnterColorPickMode();
      e.Handled = true;
    }

    /// <summary>
    /// Enter colour pick mode. Set mouse cursor and capture mouse.
    /// </summary>
    private void EnterColorPickMode() {
      // The current override cursor is saved so the exit path can restore it rather than clearing
      // it.
      this._oldCursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Pen;
      // Capturing the mouse routes clicks outside the control, and outside the window, back to
      // OnMouseDown.
      this.CaptureMouse();
    }

    /// <summary>
    /// Exit color pick mode. Release mouse capture and restore mouse cursor.
    /// </summary>
    private void ExitColorPickMode() {
      // Capture is released before the cursor is restored; releasing capture raises
      // OnLostMouseCapture, which sees _isGrabbing already false.
      this.ReleaseMouseCapture();
      Mouse.OverrideCursor = this._oldCursor;
      this._oldCursor = null;
    }

    /// <summary>
    /// Gets the colour at specified x and y coordinates.
    /// </summary>
    /// <param name="x">
    /// The x coordinate of the desktop pixel.
    /// </param>
    /// <param name="y">
    /// The y coordinate of the desktop pixel.
    /// </param>
    /// <returns>
    /// Color at x, y coordinate.
    /// </returns>
    public static Color GetColorAt(int x, int y) {
      IntPtr desk = GetDesktopWindow();
      IntPtr dc = GetWindowDC(desk);
      uint pixel = GetPixel(dc, x, y);
      // The device context is released right after the read so a handle is not held per click.
      ReleaseDC(desk, dc);
      // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte; 0x00332211
      // gives r=0x11, g=0x22, b=0x33.
      var r = (byte)(pixel & 0xFF);
      var g = (byte)((pixel >> 8) & 0xFF);
      var b = (byte)((pixel >> 16) & 0xFF);
      // Alpha is forced to 255 because a screen pixel carries no transparency.
      return Color.FromArgb(255, r, g, b);
    }
  }
}
