/*
 * Shows a glyph beside each visible editor line for every indicator tag whose range starts on that
 * line, unless the tag lies inside a collapsed region. Tag changes, text-area layout and size
 * changes of the templated Canvas all lead to RenderMargin. RenderMargin walks the visible view
 * lines and, for each tag, reuses a cached glyph or creates a new one, then places it with
 * ArrangeGlyph. Each pass raises a version counter and stamps every glyph it arranges, then
 * removes glyphs with a stale stamp from both the cache and the Canvas. When the view destroys its
 * margins, the handlers are detached and the tag aggregator is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Compatibility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {
  /// <summary>
  /// Represents a margin that hosts indicator glyphs.
  /// </summary>
  [DesignTimeVisible(false)]
  public class EditorIndicatorMargin : Control, IEditorViewMargin {

    /// <summary>
    /// Last rendering-cache version copied into Background, so CheckForAssetCacheUpdate reassigns
    /// the background only when that version changes.
    /// </summary>
    private int assetCacheVersion;
    private Canvas glyphPanel;
    /// <summary>
    /// Keyed by tag. Entries survive across passes so a glyph is rearranged rather than recreated,
    /// and this cache and glyphPanel.Children must be kept in step.
    /// </summary>
    private Dictionary<IIndicatorTag, GlyphData> tagGlyphDataCache = new Dictionary<IIndicatorTag, GlyphData>();
    /// <summary>
    /// Set when a tag change queues a render and cleared when RenderMargin runs, so a burst of
    /// TagsChanged events queues only one render.
    /// </summary>
    private bool requiresRender;
    private ITagAggregator<IIndicatorTag> tagAggregator;
    /// <summary>
    /// Render-pass counter stamped into GlyphData.Version and compared during cleanup.
    /// </summary>
    private int version;
    private IEditorView view;
    private const string PresenterPartName = "PART_Presenter";

    /// <summary>
    /// Initializes the <see cref="EditorIndicatorMargin"/> class.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static EditorIndicatorMargin() {
      IsTabStopProperty.OverrideMetadata(typeof(EditorIndicatorMargin), new FrameworkPropertyMetadata(false));
      DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorIndicatorMargin), new FrameworkPropertyMetadata(typeof(EditorIndicatorMargin)));
      FocusableProperty.OverrideMetadata(typeof(EditorIndicatorMargin), new FrameworkPropertyMetadata(false));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorIndicatorMargin"/> class.
    /// </summary>
    /// <param name="view">The <see cref="IEditorView"/> that owns this margin.</param>
    /// <exception cref="ArgumentNullException"><paramref name="view"/> is a null reference.</exception>
    public EditorIndicatorMargin(IEditorView view) {
      if (view == null)
        throw new ArgumentNullException("view");
      this.view = view;

      // Bind this control's visibility to whether the indicator margin is visible
      BindingOperations.SetBinding(this, UIElement.VisibilityProperty, CompatibilityHelper.CreateBinding(view.SyntaxEditor, "IsIndicatorMarginVisible", System.Windows.Data.BindingMode.OneWay, new System.Windows.Controls.BooleanToVisibilityConverter()));

      // This margin owns the aggregator: OnViewMarginsDestroyed unsubscribes from it and disposes
      // it.
      tagAggregator = view.CreateTagAggregator<IIndicatorTag>();
      tagAggregator.TagsChanged += this.OnTagAggregatorTagsChanged;

      view.MarginsDestroyed += this.OnViewMarginsDestroyed;
      view.TextAreaLayout += this.OnViewTextAreaLayout;
    }

    /// <summary>
    /// Measures the glyph against the line bounds and places it by its own alignment. Left and Top
    /// pin it to the near edge, Right and Bottom align its far edge using DesiredSize, and any
    /// other value centers it with rounding. For example, bounds width 20 and desired width 15 give
    /// Left + Math.Round(2.5), which is Left + 2 because Math.Round rounds halves to even.
    /// </summary>
    private void ArrangeGlyph(GlyphData glyphData, Rect bounds, int zIndex) {
      FrameworkElement glyph = glyphData.Glyph;
      glyph.Measure(new Size(bounds.Width, bounds.Height));

      // Later tags on the same line get a higher z-index, so they draw above earlier ones.
      Panel.SetZIndex(glyph, zIndex);

      switch (glyph.HorizontalAlignment) {
        case HorizontalAlignment.Left:
          Canvas.SetLeft(glyph, bounds.Left);
          break;
        case HorizontalAlignment.Right:
          Canvas.SetLeft(glyph, bounds.Right - glyph.DesiredSize.Width);
          break;
        default:
          Canvas.SetLeft(glyph, bounds.Left + Math.Round((bounds.Width - glyph.DesiredSize.Width) / 2.0));
          break;
      }

      switch (glyph.VerticalAlignment) {
        case VerticalAlignment.Top:
          Canvas.SetTop(glyph, bounds.Top);
          break;
        case VerticalAlignment.Bottom:
          Canvas.SetTop(glyph, bounds.Bottom - glyph.DesiredSize.Height);
          break;
        default:
          Canvas.SetTop(glyph, bounds.Top + Math.Round((bounds.Height - glyph.DesiredSize.Height) / 2.0));
          break;
      }

      // Marks the glyph as used in this pass, so the cleanup loop in RenderMargin keeps it.
      glyphData.Version = this.version;
    }

    private void CheckForAssetCacheUpdate() {
      // Update the background on cache changes
      IEditorView view = this.view;
      if (view != null) {
        var renderingCacheData = view.SyntaxEditor.RenderingCache[view];
        if (renderingCacheData.Version != this.assetCacheVersion) {
          this.assetCacheVersion = renderingCacheData.Version;

          this.Background = renderingCacheData.IndicatorMarginBackground;
        }
      }
    }

    /// <summary>
    /// Clears the cache and the Canvas together so they never disagree, and the next render
    /// recreates every glyph through CreateGlyph.
    /// </summary>
    private void ClearGlyphs() {
      tagGlyphDataCache.Clear();
      if (glyphPanel != null)
        glyphPanel.Children.Clear();
    }

    private void IncrementVersion() {
      // The modulo keeps the counter bounded: 99999 becomes 0. Cleanup only needs consecutive
      // values to differ.
      version = (version + 1) % 100000;
    }

    /// <summary>
    /// Uses the collapsed range found at the tag's start offset, and never reports a collapse when
    /// that range is deleted. A bookmark is hidden only when the range starts strictly before and
    /// ends strictly after its start: with a collapsed range 10–20, a bookmark at 10 stays visible.
    /// Any other tag is hidden if it has zero length or its last character is in the range: a tag
    /// 12–15 tests Contains(14), which is true, so it is hidden.
    /// </summary>
    private bool IsSnapshotRangeCollapsed(TagSnapshotRange<IIndicatorTag> tagRange) {
      var isBookmark = (tagRange.Tag is ActiproSoftware.Text.Tagging.Implementation.BookmarkIndicatorTag);
      var textRange = tagRange.SnapshotRange;
      var collapsedRange = view.CollapsedRegionManager.GetCollapsedRange(new TextSnapshotOffset(textRange.Snapshot, textRange.StartOffset));
      if (isBookmark)
        return ((!collapsedRange.IsDeleted) && (collapsedRange.StartOffset < textRange.StartOffset) && (collapsedRange.EndOffset > textRange.StartOffset));
      else
        return ((!collapsedRange.IsDeleted) && (textRange.IsZeroLength || collapsedRange.Contains(textRange.EndOffset - 1)));
    }

    /// <summary>
    /// Glyph bounds use the Canvas ActualWidth, so a size change requires a new arrangement.
    /// </summary>
    private void OnCustomDraw(object sender, SizeChangedEventArgs e) {
      this.RenderMargin();
    }

    private void OnTagAggregatorTagsChanged(object sender, TagsChangedEventArgs e) {
      // Without a Canvas, RenderMargin would return early anyway, so no render is queued.
      if ((!requiresRender) && (this.glyphPanel != null)) {
        requiresRender = true;
        // Runs the render through CompatibilityHelper instead of inline. requiresRender stays set
        // until that render runs.
        CompatibilityHelper.CheckAccessAndBeginInvoke<object>(this, o => {
          this.RenderMargin();
        }, null);
      }
    }

    /// <summary>
    /// After this call the margin no longer reacts to tag or layout changes.
    /// </summary>
    private void OnViewMarginsDestroyed(object sender, EventArgs e) {
      ClearGlyphs();
      view.MarginsDestroyed -= this.OnViewMarginsDestroyed;
      view.TextAreaLayout -= this.OnViewTextAreaLayout;
      tagAggregator.TagsChanged -= this.OnTagAggregatorTagsChanged;
      tagAggregator.Dispose();
    }

    /// <summary>
    /// When the margin is hidden or has no Canvas, glyphs are dropped rather than arranged, so
    /// showing the margin again rebuilds them.
    /// </summary>
    private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
      if ((this.glyphPanel != null) && (this.Visibility == Visibility.Visible))
        this.RenderMargin();
      else
        ClearGlyphs();
    }

    private void RenderMargin() {
      // The background is updated before the Canvas check, so it still changes when no Canvas is
      // templated.
      this.CheckForAssetCacheUpdate();

      // Cleared before the early return so that a later tag change can queue another render.
      requiresRender = false;

      if (glyphPanel == null) return;

      if (view != null) {
        this.IncrementVersion();

        foreach (var viewLine in view.VisibleViewLines) {
          var tagRanges = tagAggregator.GetTags(new NormalizedTextSnapshotRangeCollection(viewLine.SnapshotRange), null);
          if (tagRanges != null) {
            // The z-index count restarts for each line.
            int zIndex = 0;
            foreach (var tagRange in tagRanges) {

              // Only interested in the first line of a region
              var lineRange = viewLine.TextRange;
              // A tag spanning several lines is returned for each of them, and only the line
              // containing its start draws it. Tags skipped here keep a stale version and are
              // removed below.
              if ((lineRange.IntersectsWith(tagRange.SnapshotRange.StartOffset)) && (tagRange.Tag != null) && (!this.IsSnapshotRangeCollapsed(tagRange))) {

                var bounds = viewLine.Bounds;
                // Keeps the line's vertical extent and spans the full Canvas width from 0.
                bounds = new Rect(0, bounds.Top, glyphPanel.ActualWidth, bounds.Height);

                GlyphData glyphData = null;
                // A cached glyph is already a Canvas child, so it only needs rearranging.
                if (tagGlyphDataCache.TryGetValue(tagRange.Tag, out glyphData))
                  this.ArrangeGlyph(glyphData, bounds, zIndex++);
                else {
                  var glyph = tagRange.Tag.CreateGlyph(viewLine, tagRange, bounds);
                  // A null glyph is not cached, so CreateGlyph is called again on the next pass.
                  if (glyph != null) {
                    glyphData = new GlyphData() { Glyph = glyph, };
                    tagGlyphDataCache[tagRange.Tag] = glyphData;

                    this.ArrangeGlyph(glyphData, bounds, zIndex++);

                    glyphPanel.Children.Add(glyph);
                  }
                }
              }
            }
          }
        }

        // Remove glyphs that no longer exist
        List<IIndicatorTag> toRemove = null;
        // Keys are collected first because removing entries from a Dictionary while enumerating it
        // throws.
        foreach (var kvp in tagGlyphDataCache) {
          if (kvp.Value.Version != this.version) {
            if (toRemove == null)
              toRemove = new List<IIndicatorTag>();
            toRemove.Add(kvp.Key);
          }
        }
        if (toRemove != null) {
          foreach (var glyphTag in toRemove) {
            GlyphData glyphData = null;
            if (this.tagGlyphDataCache.TryGetValue(glyphTag, out glyphData)) {
              if (glyphPanel.Children.Contains(glyphData.Glyph))
                glyphPanel.Children.Remove(glyphData.Glyph);
              tagGlyphDataCache.Remove(glyphTag);
            }
          }
        }
      }
    }

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate() {
      base.OnApplyTemplate();

      // A new template brings a new Canvas, and the old glyphs belong to the old panel. So the
      // cache is cleared and the SizeChanged handler moves to the new panel.
      this.ClearGlyphs();
      if (this.glyphPanel != null)
        this.glyphPanel.SizeChanged -= this.OnCustomDraw;

      this.glyphPanel = GetTemplateChild(PresenterPartName) as Canvas;
      if (glyphPanel != null)
        glyphPanel.SizeChanged += this.OnCustomDraw;
    }

    /// <summary>
    /// Returns class-specific <see cref="AutomationPeer"/> implementations for the automation infrastructure.
    /// </summary>
    /// <returns>The class-specific <see cref="AutomationPeer"/> subclass to return.</returns>
    protected override AutomationPeer OnCreateAutomationPeer() {
      return new ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers.EditorIndicatorMarginAutomationPeer(this);
    }

    #region IEditorViewMargin Interface Implementation

    /// <summary>
    /// Returns the <see cref="Ordering"/>s defining where this item is related to other items.
    /// </summary>
    /// <returns>The <see cref="Ordering"/>s defining where this item is related to other items.</returns>
    public virtual System.Collections.Generic.IEnumerable<Ordering> Orderings {
      // Places this margin before the "Line Number", "Selection" and "Outlining" margins, and
      // builds a new array on each get.
      get { return new Ordering[] {
        new Ordering("Line Number", OrderPlacement.Before),
        new Ordering("Selection", OrderPlacement.Before),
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

    string IKeyedObject.Key { get { return "Indicator"; } }

    #endregion

    /// <summary>
    /// Pairs a glyph with the last render-pass version that arranged it.
    /// </summary>
    private class GlyphData {
      public FrameworkElement Glyph { get; set; }
      public int Version { get; set; }
    }

  }
}
