using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ActiproSoftware.Compatibility;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
using ActiproSoftware.Text;
using Pelnolia.Controls.SyntaxEditor.Products;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {
  /// <summary>
  /// Represents a margin to be used to select lines within an editor view.
  /// </summary>
  [DesignTimeVisible(false)]
  [TemplatePart(Name = "PART_Presenter", Type = typeof(CustomDrawElement))]
  public class EditorSelectionMargin : Control, IEditorViewMargin {
    private const string PresenterPartName = "PART_Presenter";

    private int assetCacheVersion;
    private CustomDrawElement customDrawElement;
    private IEditorView view;
    /// <summary>
    /// Fallback brushes, used only when the highlighting style registry has no style for the
    /// matching mark.
    /// </summary>
    public static readonly DependencyProperty RevertedChangesMarkBrushProperty = DependencyProperty.Register("RevertedChangesMarkBrush", typeof(Brush), typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(255, 247, 201, 60))));
    public static readonly DependencyProperty SavedChangesMarkBrushProperty = DependencyProperty.Register("SavedChangesMarkBrush", typeof(Brush), typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(255, 108, 226, 108))));
    public static readonly DependencyProperty UnsavedChangesMarkBrushProperty = DependencyProperty.Register("UnsavedChangesMarkBrush", typeof(Brush), typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(255, 255, 238, 98))));

    /// <summary>
    /// Initializes the <see cref="EditorSelectionMargin"/> class.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static EditorSelectionMargin() {
      IsTabStopProperty.OverrideMetadata(typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(false));
      DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(typeof(EditorSelectionMargin)));
      FocusableProperty.OverrideMetadata(typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(false));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorSelectionMargin"/> class.
    /// </summary>
    /// <param name="view">The <see cref="IEditorView"/> that owns this margin.</param>
    /// <exception cref="ArgumentNullException"><paramref name="view"/> is a null reference.</exception>
    public EditorSelectionMargin(IEditorView view) {
      if (view == null)
        throw new ArgumentNullException("view");
      this.view = view;

      // Assign the reverse arrow cursor
      CompatibilityHelper.SetCursor(this, CustomCursors.ReverseArrow);

      // Bind this control's visibility to whether the selection margin is visible
      BindingOperations.SetBinding(this, UIElement.VisibilityProperty, CompatibilityHelper.CreateBinding(view.SyntaxEditor, "IsSelectionMarginVisible", System.Windows.Data.BindingMode.OneWay, new System.Windows.Controls.BooleanToVisibilityConverter()));

      view.MarginsDestroyed += this.OnViewMarginsDestroyed;
      // Unlike the indicator margin, this one draws directly and keeps no elements, so only these
      // two subscriptions need undoing.
      view.TextAreaLayout += this.OnViewTextAreaLayout;
    }

    private void CheckForAssetCacheUpdate() {
      // Update the background on cache changes
      IEditorView view = this.view;
      if (view != null) {
        var renderingCacheData = view.SyntaxEditor.RenderingCache[view];
        if (renderingCacheData.Version != this.assetCacheVersion) {
          this.assetCacheVersion = renderingCacheData.Version;

          this.Background = renderingCacheData.SelectionMarginBackground;
        }
      }
    }

    private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
      this.RenderMargin(e.DrawingContext);
    }

    private void OnViewMarginsDestroyed(object sender, EventArgs e) {
      view.MarginsDestroyed -= this.OnViewMarginsDestroyed;
      view.TextAreaLayout -= this.OnViewTextAreaLayout;
    }

    private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
      // Layout changes only invalidate; the marks are redrawn in the CustomDraw callback.
      if (this.customDrawElement != null)
        this.customDrawElement.InvalidateVisual();
    }

    /// <summary>
    /// Paints one coloured bar per visible line whose save-point state is reverted, saved or
    /// unsaved; other lines stay unpainted.
    /// </summary>
    private void RenderMargin(DrawingContext drawingContext) {
      this.CheckForAssetCacheUpdate();

      // Bail if no drawing context
      if (drawingContext == null)
        return;

      IEditorViewLineCollection viewLines = view.VisibleViewLines;
      IHighlightingStyleRegistry styles = view.HighlightingStyleRegistry;
      Brush markerBrush;

      // Each brush is resolved at most once per draw, on the first line needing it, so styles are
      // only looked up for states that occur.
      Brush revertedBrush = null;
      Brush savedBrush = null;
      Brush unsavedBrush = null;

      if (view.SyntaxEditor.AreLineModificationMarksVisible) {
        for (int i = 0; i < viewLines.Count; i++) {
          markerBrush = null;
          switch (viewLines[i].SavePointChangeType) {
            case ActiproSoftware.Text.Undo.SavePointChangeType.Reverted:
              if (revertedBrush == null) {
                var highlightingStyle = (styles != null) ? styles[DisplayItemClassificationTypes.RevertedChangesMark] : null;
                // A registry style for the mark wins over the dependency property; its Background
                // is used even if null, and then that state draws nothing.
                revertedBrush = ((highlightingStyle != null) ? highlightingStyle.Background : RevertedChangesMarkBrush);
              }
              markerBrush = revertedBrush;
              break;
            case ActiproSoftware.Text.Undo.SavePointChangeType.Saved:
              if (savedBrush == null) {
                var highlightingStyle = (styles != null) ? styles[DisplayItemClassificationTypes.SavedChangesMark] : null;
                savedBrush = ((highlightingStyle != null) ? highlightingStyle.Background : SavedChangesMarkBrush);
              }
              markerBrush = savedBrush;
              break;
            case ActiproSoftware.Text.Undo.SavePointChangeType.Unsaved:
              if (unsavedBrush == null) {
                var highlightingStyle = (styles != null) ? styles[DisplayItemClassificationTypes.UnsavedChangesMark] : null;
                unsavedBrush = ((highlightingStyle != null) ? highlightingStyle.Background : UnsavedChangesMarkBrush);
              }
              markerBrush = unsavedBrush;
              break;
            default:
              break;
          }

          // Bounds are widened by the line's top and bottom margins so bars of adjacent lines
          // touch with no gaps.
          var viewLineBounds = viewLines[i].Bounds;
          viewLineBounds.Y -= viewLines[i].TopMargin;
          viewLineBounds.Height += viewLines[i].TopMargin + viewLines[i].BottomMargin;

          if (markerBrush != null)
            drawingContext.DrawRectangle(markerBrush, null, new Rect(1.0, viewLineBounds.Top, Math.Max(1.0, customDrawElement.RenderSize.Width - 2.0), viewLineBounds.Height));
        }
      }
    }

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate() {
      base.OnApplyTemplate();

      // The handler moves from the old presenter to the new one so a re-templated margin is not
      // drawn twice or left undrawn.
      if (this.customDrawElement != null)
        this.customDrawElement.CustomDraw -= this.OnCustomDraw;

      // Without a CustomDrawElement named PART_Presenter no change marks are drawn.
      this.customDrawElement = GetTemplateChild(PresenterPartName) as CustomDrawElement;
      if (this.customDrawElement != null)
        this.customDrawElement.CustomDraw += this.OnCustomDraw;
    }

    /// <summary>
    /// Returns class-specific <see cref="AutomationPeer"/> implementations for the automation infrastructure.
    /// </summary>
    /// <returns>The class-specific <see cref="AutomationPeer"/> subclass to return.</returns>
    protected override AutomationPeer OnCreateAutomationPeer() {
      return new EditorSelectionMarginAutomationPeer(this);
    }

    /// <summary>
    /// Is invoked whenever an unhandled <see cref="E:System.Windows.UIElement.MouseLeftButtonDown"/> routed event reaches a
    /// class in its route that is derived from this class. Implement this method to add class handling
    /// for this event.
    /// </summary>
    /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data. The event data
    /// reports that the mouse button was pressed down.</param>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
      if (e == null)
        throw new ArgumentNullException("e");
      base.OnMouseLeftButtonDown(e);

      // Selection starts only if no class handler already took the click.
      if (!e.Handled)
        view.StartMouseSelection(e);
    }

    #region IEditorViewMargin Interface Implementation

    /// <summary>
    /// Returns the <see cref="Ordering"/>s defining where this item is related to other items.
    /// </summary>
    /// <returns>The <see cref="Ordering"/>s defining where this item is related to other items.</returns>
    public virtual System.Collections.Generic.IEnumerable<Ordering> Orderings {
      // Placed before the outlining margin; the indicator margin places itself before this one.
      get { return new Ordering[] {
        new Ordering("Outlining", OrderPlacement.Before),
      };}
    }

    /// <summary>
    /// Gets the <see cref="EditorViewMarginPlacement"/> for this margin—either scrollable or non-scrollable—and left or right.
    /// </summary>
    /// <value>The <see cref="EditorViewMarginPlacement"/> for this margin.</value>
    public virtual EditorViewMarginPlacement Placement { get { return EditorViewMarginPlacement.ScrollableLeft; } }

    /// <summary>
    /// Gets the <see cref="FrameworkElement"/> that represents this margin.
    /// </summary>
    /// <value>The <see cref="FrameworkElement"/> that represents this margin.</value>
    public FrameworkElement VisualElement { get { return this; } }

    #endregion

    #region IKeyedObject Interface Implementation

    /// <summary>
    /// Key other margins use in their Orderings, such as the indicator margin's "Selection" entry.
    /// </summary>
    string IKeyedObject.Key { get { return "Selection"; } }

    #endregion

    /// <summary>
    /// Gets or sets the <see cref="Brush"/> to use to draw reverted changes marks.
    /// </summary>
    /// <value>The <see cref="Brush"/> to use to draw reverted changes marks.</value>
    /// <remarks>Available in style APIs.</remarks>
    public System.Windows.Media.Brush RevertedChangesMarkBrush {
      get { return (System.Windows.Media.Brush)GetValue(RevertedChangesMarkBrushProperty); }
      set { SetValue(RevertedChangesMarkBrushProperty, value); }
    }

    /// <summary>
    /// Gets or sets the <see cref="Brush"/> to use to draw saved changes marks.
    /// </summary>
    /// <value>The <see cref="Brush"/> to use to draw saved changes marks.</value>
    /// <remarks>Available in style APIs.</remarks>
    public System.Windows.Media.Brush SavedChangesMarkBrush {
      get { return (System.Windows.Media.Brush)GetValue(SavedChangesMarkBrushProperty); }
      set { SetValue(SavedChangesMarkBrushProperty, value); }
    }

    /// <summary>
    /// Gets or sets the <see cref="Brush"/> to use to draw unsaved changes marks.
    /// </summary>
    /// <value>The <see cref="Brush"/> to use to draw unsaved changes marks.</value>
    /// <remarks>Available in style APIs.</remarks>
    public System.Windows.Media.Brush UnsavedChangesMarkBrush {
      get { return (System.Windows.Media.Brush)GetValue(UnsavedChangesMarkBrushProperty); }
      set { SetValue(UnsavedChangesMarkBrushProperty, value); }
    }

  }
}
