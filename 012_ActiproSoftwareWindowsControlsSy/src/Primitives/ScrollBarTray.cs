/*
 * A ContentControl that is neither focusable nor a tab stop and that carries an Orientation
 * dependency property, defaulting to Horizontal. The static constructor points its default style
 * key at its own type, so its look comes from a style keyed by ScrollBarTray.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {
  [DesignTimeVisible(false)]
  public class ScrollBarTray : ContentControl {

    /// <summary>
    /// Identifies the <see cref="Orientation"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBarTray), new FrameworkPropertyMetadata(Orientation.Horizontal));

    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static ScrollBarTray() {
      IsTabStopProperty.OverrideMetadata(typeof(ScrollBarTray), new FrameworkPropertyMetadata(false));
      // Without this override, the control would use ContentControl's default style rather than
      // its own.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarTray), new FrameworkPropertyMetadata(typeof(ScrollBarTray)));
      FocusableProperty.OverrideMetadata(typeof(ScrollBarTray), new FrameworkPropertyMetadata(false));
    }


    /// <summary>
    /// Gets or sets the <see cref="Orientation"/> of the control.
    /// </summary>
    /// <value>The orientation of the control.</value>
    public Orientation Orientation {
      // The value is only stored and returned here; this class does not act on it itself.
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

  }
}
