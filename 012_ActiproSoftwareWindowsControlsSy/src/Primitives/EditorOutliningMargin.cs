using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Compatibility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>
	/// Represents the outlining margin in the text view.
	/// </summary>
	[TemplatePart(Name = PresenterPartName, Type = typeof(CustomDrawElement))]
	[DesignTimeVisible(false)]
	public class EditorOutliningMargin : Control, IEditorViewMargin {

		/// <summary>Identifies the <see cref="CollapsibleRegionBackgroundBrush"/> dependency property.</summary>
		public static readonly DependencyProperty CollapsibleRegionBackgroundBrushProperty = DependencyProperty.Register("CollapsibleRegionBackgroundBrush", typeof(Brush), typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(0x80, 0xed, 0xef, 0xf5))));
		
		/// <summary>Identifies the <see cref="CollapsibleRegionForegroundBrush"/> dependency property.</summary>
		public static readonly DependencyProperty CollapsibleRegionForegroundBrushProperty = DependencyProperty.Register("CollapsibleRegionForegroundBrush", typeof(Brush), typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(0x80, 0xd7, 0xdd, 0xe8))));
		
		/// <summary>Identifies the <see cref="SquareBackgroundBrush"/> dependency property.</summary>
		public static readonly DependencyProperty SquareBackgroundBrushProperty = DependencyProperty.Register("SquareBackgroundBrush", typeof(Brush), typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(0xff, 0xe2, 0xe2, 0xe2))));
		
		/// <summary>Identifies the <see cref="SquareForegroundBrush"/> dependency property.</summary>
		public static readonly DependencyProperty SquareForegroundBrushProperty = DependencyProperty.Register("SquareForegroundBrush", typeof(Brush), typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(0xff, 0x55, 0x55, 0x55))));
		
		/// <summary>Identifies the <see cref="VerticalRuleBrush"/> dependency property.</summary>
		public static readonly DependencyProperty VerticalRuleBrushProperty = DependencyProperty.Register("VerticalRuleBrush", typeof(Brush), typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(0xff, 0xa5, 0xa5, 0xa5))));

		// Template item names
		private const string PresenterPartName = "PART_Presenter";

		// Declare private variables
		private int assetCacheVersion;
		private CustomDrawElement customDrawElement;
		/// <summary>
		/// The first click after construction is a double-click only if it comes within the
		/// double-click time of creation.
		/// </summary>
		private DateTime lastMouseDownDateTime = DateTime.Now;
		private Path highlightElement;
		private TextSnapshotRange? highlightSnapshotRange;
		private IEditorView view;

		#region Static Constructor

		/// <summary>
		/// Initializes the <see cref="EditorOutliningMargin"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorOutliningMargin() {
			// Override FrameworkElement metadata
			IsTabStopProperty.OverrideMetadata(typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(false));
			// Without this key the control would not pick up its default template, and
			// PART_Presenter would be missing.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(typeof(EditorOutliningMargin)));
			// The margin takes no keyboard focus, so clicks in it leave focus in the text area.
			UIElement.FocusableProperty.OverrideMetadata(typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(false));
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorOutliningMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> instance associated with the margin.</param>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="view"/> is <see langword="null"/>.
		///	</exception>
		public EditorOutliningMargin(IEditorView view) {
			if (view == null) throw new ArgumentNullException("view");

			this.view = view;
			
			// Visibility follows the editor's IsOutliningMarginVisible in one direction only.
			// Setting Visibility locally would replace the binding.
			SetBinding(VisibilityProperty, CompatibilityHelper.CreateBinding(view.SyntaxEditor, "IsOutliningMarginVisible", BindingMode.OneWay, new System.Windows.Controls.BooleanToVisibilityConverter()));

			// Create a path we can use for highlighting
			highlightElement = new Path();
			// Pixel snapping keeps the 1-pixel stroke from blurring across two pixels.
			highlightElement.SnapsToDevicePixels = true;
			highlightElement.StrokeThickness = 1;

			// Add the adornment to the highlight layer
			var adornmentLayer = this.view.GetAdornmentLayer(AdornmentLayerDefinitions.Highlight);
			// Without a highlight layer the margin still works, but no overlay is shown over the
			// text.
			if (adornmentLayer != null)
				adornmentLayer.AddAdornment(highlightElement, new Point(0, 0), this);

			// Hook events
			view.MarginsDestroyed += new EventHandler(OnViewMarginsDestroyed);
			view.TextAreaLayout += new EventHandler<TextViewTextAreaLayoutEventArgs>(OnViewTextAreaLayout);
		}

		#endregion

		#region IKeyedObject Interface Implementation

		string IKeyedObject.Key {
			get {
				// This key identifies the margin among the view's margins.
				return "Outlining";
			}
		}

		#endregion

		// Checks for an asset cache update
		//==================================
		private void CheckForAssetCacheUpdate() {
			if (view != null) {
				RenderingCacheData renderingCacheData = view.SyntaxEditor.RenderingCache[view];
				// The background is only reassigned when the rendering cache version changes. This
				// avoids setting the property on every draw.
				if (renderingCacheData.Version != assetCacheVersion) {
					assetCacheVersion = renderingCacheData.Version;
					// Use the actual brush from the rendering cache.  The other brushes are specific to
					// this outlining margin's appearance.
					Background = renderingCacheData.OutliningMarginBackground;
				}
			}
		}

		// Collapses all nodes starting on the same line
		//===============================================
		private void CollapseNodesStartingOnLine(IOutliningNode node) {
			if (node != null) {
				// Children are walked in order. The walk stops at the first child that is already
				// collapsed or starts on a later line. Nested nodes are collapsed before their
				// parent.
				foreach (IOutliningNode childNode in node) {
					if ((childNode == null) || childNode.IsCollapsed)
						break;

					if (childNode.SnapshotRange.StartPosition.Line != node.SnapshotRange.StartPosition.Line)
						break;

					CollapseNodesStartingOnLine(childNode);
				}

				// The parent is collapsed last, after its same-line children.
				node.IsCollapsed = true;
			}
		}

		// Retrieves the highlight node
		//==============================
		private IOutliningNode GetHighlightNode(IEditorViewLine viewLine) {
			var outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null)
				return null;

			// The range includes the line terminator, so a node that starts at the end of the line
			// still counts.
			var startingNodes = outliningManager.GetStartingNodes(new TextSnapshotRange(view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffsetIncludingLineTerminator));
			if (startingNodes == null)
				return null;

			// Find the first visible node
			IOutliningNode outliningNode = null;
			foreach (IOutliningNode node in startingNodes) {
				if (node != null) {
					// When the first node starting on the line is collapsed, there is no highlight
					// for that line.
					if (node.IsCollapsed)
						return null;
					
					outliningNode = node;
					break;
				}
			}

			// If none could be found, ensure that the containing top-level node allows bubbling
			if ((outliningNode == null) && (outliningManager.RootNode != null) && (outliningManager.GetOutliningState(new TextSnapshotRange(view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffsetIncludingLineTerminator)) != OutliningState.None)) {
				outliningNode = outliningManager.RootNode.FindNodeRecursive(viewLine.StartOffset);
				while ((outliningNode != null) && ((outliningNode.IsCollapsed) || outliningNode.IsRoot))
					outliningNode = outliningNode.ParentNode;
			}

			return outliningNode;
		}

		// Called when the custom drawing occurs
		//=======================================
		private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
			RenderMargin(e.DrawingContext);
		}

		// Called when the view margins are destroyed
		//============================================
		private void OnViewMarginsDestroyed(object sender, EventArgs e) {
			// Unhook events
			view.MarginsDestroyed -= new EventHandler(OnViewMarginsDestroyed);
			view.TextAreaLayout -= new EventHandler<TextViewTextAreaLayoutEventArgs>(OnViewTextAreaLayout);
		}

		// Called when the view's text area has been laid out
		//====================================================
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			// Drawing and hit testing need the template presenter and a visible margin. Without
			// them the highlight is cleared so that no stale overlay remains.
			if ((customDrawElement != null) && (Visibility == Visibility.Visible)) {
				// Update the highlight snapshot range
				if (this.IsMouseOver) {
					// The layout may have scrolled text under a stationary mouse, so the highlight
					// is recomputed from the current mouse position.
					var hitTestResult = view.SyntaxEditor.HitTest(Mouse.GetPosition(view.SyntaxEditor));
					UpdateHighlightSnapshotRange(hitTestResult);
				}

				customDrawElement.InvalidateVisual();
			}
			else {
				// Clear the highlight snapshot range
				HighlightSnapshotRange = null;
			}

			// Update geometry
			UpdateGeometry();
		}

		// Renders the margin
		//====================
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void RenderMargin(DrawingContext drawingContext) {
			// Update the rendering cache
			CheckForAssetCacheUpdate();

			// Check for drawing context
			if (drawingContext == null) return;

			// Get references to commonly accessed services
			var outliningManager = view.SyntaxEditor.Document.OutliningManager;
			// With no outlining manager there is nothing to draw.
			if (outliningManager == null)
				return;
			var highlightingStyleRegistry = view.HighlightingStyleRegistry;

			// Retrieve styles needed for rendering
			var cdHighlightingStyle = (highlightingStyleRegistry != null ? highlightingStyleRegistry[DisplayItemClassificationTypes.CollapsibleRegion] : null);
			var osHighlightingStyle = (highlightingStyleRegistry != null ? highlightingStyleRegistry[DisplayItemClassificationTypes.OutliningMarginSquare] : null);
			var ovrHighlightingStyle = (highlightingStyleRegistry != null ? highlightingStyleRegistry[DisplayItemClassificationTypes.OutliningMarginVerticalRule] : null);

			// Create colors and pens
			Brush cdBackgroundBrush = cdHighlightingStyle != null ? cdHighlightingStyle.Background : CollapsibleRegionBackgroundBrush;
			Brush cdForegroundBrush = cdHighlightingStyle != null ? cdHighlightingStyle.Foreground : CollapsibleRegionForegroundBrush;
			Brush osBackgroundBrush = osHighlightingStyle != null ? osHighlightingStyle.Background : SquareBackgroundBrush;
			Pen osLinePen = new Pen(osHighlightingStyle != null ? osHighlightingStyle.Foreground : SquareForegroundBrush, 1);
			Pen ovrLinePen = new Pen(ovrHighlightingStyle != null ? ovrHighlightingStyle.Foreground : VerticalRuleBrush, 1);

			// Set path properties
			highlightElement.Stroke = cdForegroundBrush;
			highlightElement.Fill = cdBackgroundBrush;

			// All rectangles span the presenter's full width, whatever the line bounds say.
			double totalWidth = customDrawElement.RenderSize.Width;

			// Iterate through visible view lines
			foreach (ITextViewLine viewLine in view.VisibleViewLines) {
				// Get the line's outlining state
				OutliningState outliningState = outliningManager.GetOutliningState(new TextSnapshotRange(view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffset));
				if (outliningState != OutliningState.None) {
					// Determine various state options from the outlining state
					bool hasExpandedNodeStart = ((outliningState & OutliningState.HasExpandedNodeStart) == OutliningState.HasExpandedNodeStart);
					bool hasCollapsedNode = ((outliningState & OutliningState.HasCollapsedNode) == OutliningState.HasCollapsedNode);
					bool hasExpandedNodeEnd = ((outliningState & OutliningState.HasExpandedNodeEnd) == OutliningState.HasExpandedNodeEnd);
					bool isTopLevel = ((outliningState & OutliningState.IsTopLevel) == OutliningState.IsTopLevel);
					bool isOpen = ((outliningState & OutliningState.IsOpen) == OutliningState.IsOpen);

					// Determine if highlighted
					bool highlight = false;
					// Any line that overlaps the highlighted node's range gets the highlight fill
					// in the margin.
					if (HighlightSnapshotRange != null) {
						TextRange hRange = HighlightSnapshotRange.Value.TextRange;
						if (hRange.OverlapsWith(viewLine.TextRange))
							highlight = true;
					}

					// Normalize rectangles
					Rect lineRect = viewLine.Bounds;
					// Line bounds are in text-area coordinates, so only Y and Height are kept.
					lineRect.X = 0;
					lineRect.Width = totalWidth;

					// Calculate the size for the squared node
					int squareSize = Math.Max(5, (int)Math.Min(totalWidth - 2, lineRect.Height));
					// An even size would put the centre of the box, and the one-pixel minus and
					// plus lines drawn through it, on a half pixel. Subtracting one keeps the
					// centre on a whole pixel. For example, with a margin 14 wide and a line 16
					// high, Math.Min(12, 16) gives 12, which drops to 11. The floor term then puts
					// the box 2 pixels below the line top.
					if ((squareSize % 2) == 0) squareSize -= 1;  // -1 avoids a blurry look
					Rect squareRect = new Rect(1, lineRect.Y + Math.Floor((lineRect.Height - squareSize) / 2), squareSize, squareSize);

					// Expand line rect to absorb the top and bottom margins
					lineRect.Y -= viewLine.TopMargin;
					lineRect.Height += viewLine.TopMargin + viewLine.BottomMargin;

					if (highlight && (lineRect.Height > 0)) {
						// Fill the first part of the highlight structure line
						if (hasExpandedNodeStart || hasCollapsedNode) {
							// The fill stops one pixel short of the box on each side. It is only
							// drawn when at least two pixels of gap exist, so a zero or negative
							// height is never passed.
							if ((squareRect.Top - lineRect.Top) >= 2)
								drawingContext.DrawRectangle(cdForegroundBrush, null, new Rect(0, lineRect.Y, totalWidth, squareRect.Y - 1 - lineRect.Y));
							if ((lineRect.Bottom - squareRect.Bottom) >= 2)
								drawingContext.DrawRectangle(cdForegroundBrush, null, new Rect(0, squareRect.Bottom + 1, totalWidth, lineRect.Bottom - (squareRect.Bottom + 1)));
						}
						else {
							drawingContext.DrawRectangle(cdForegroundBrush, null, new Rect(0, lineRect.Y, totalWidth, lineRect.Height));
						}
					}

					// Draw the node
					if (hasExpandedNodeStart || hasCollapsedNode) {
						drawingContext.DrawRectangle(
							(hasCollapsedNode ? osBackgroundBrush : null),
							ovrLinePen,
							new Rect(squareRect.X + 0.5, squareRect.Y + 0.5, squareRect.Width - 1, squareRect.Height - 1));

						// A 5-pixel box is too small for a minus or plus sign, so only its outline
						// is drawn.
						if (squareSize > 5) {
							drawingContext.DrawLine(osLinePen, new Point(squareRect.X + 2, squareRect.Y + (squareRect.Height / 2)), new Point(squareRect.Right - 2, squareRect.Y + (squareRect.Height / 2)));
							// The vertical stroke turns the minus into a plus for collapsed nodes.
							if (hasCollapsedNode)
								drawingContext.DrawLine(osLinePen, new Point(squareRect.X + (squareRect.Width / 2), squareRect.Y + 2), new Point(squareRect.X + (squareRect.Width / 2), squareRect.Bottom - 2));
						}

						// Top-level nodes have no parent rule above them, so no connector line is
						// drawn upward.
						if ((!isTopLevel) && ((squareRect.Top - lineRect.Top) >= 2))
							drawingContext.DrawLine(ovrLinePen, new Point(squareRect.X + (squareRect.Width / 2), lineRect.Y), new Point(squareRect.X + (squareRect.Width / 2), squareRect.Y - 1));

						// The rule continues below the box only when a region stays open past this
						// line.
						if (((hasExpandedNodeEnd || isOpen)) && ((lineRect.Bottom - squareRect.Bottom) >= 2))
							drawingContext.DrawLine(ovrLinePen, new Point(squareRect.X + (squareRect.Width / 2), squareRect.Bottom + 1), new Point(squareRect.X + (squareRect.Width / 2), lineRect.Bottom));
					}
					else if (!isTopLevel) {
						// Draw the vertical line
						drawingContext.DrawLine(ovrLinePen, new Point(squareRect.X + (squareRect.Width / 2), lineRect.Top), new Point(squareRect.X + (squareRect.Width / 2), lineRect.Bottom));
					}

					// This draws the horizontal end tick at the line's bottom edge, from the rule
					// to the right edge. It needs a margin at least 3 pixels wide.
					if (hasExpandedNodeEnd && (totalWidth >= 3)) {
						// Fill the ending part of the highlight structure line
						drawingContext.DrawLine(ovrLinePen, new Point(squareRect.X + (squareRect.Width / 2) - 0.5, lineRect.Bottom - 0.5), new Point(totalWidth - 1, lineRect.Bottom - 0.5));
					}
				}
			}
		}

		// Updates the highlight path's geometry if necessary
		//====================================================
		private void UpdateGeometry() {
			// Update geometry if necessary
			if (HighlightSnapshotRange != null) {
				// The overlay covers every view line that intersects the node's range.
				highlightElement.Data = SpanGeometryBuilder.GetIntersectingLineGeometry(view, HighlightSnapshotRange.Value.TextRange);
			}
			else {
				// Clearing Data removes the highlight overlay from the text area.
				highlightElement.Data = null;
			}
		}

		// Updates the highlight range based on the hit test result
		//==========================================================
		// hitTestResult may be null
		private void UpdateHighlightSnapshotRange(IHitTestResult hitTestResult) {
			// A null result leaves the existing highlight unchanged.
			if (hitTestResult == null)
				return;

			IEditorViewLine viewLine = hitTestResult.ViewLine;

			// Bail if mouse isn't over text area
			if (viewLine == null)
				return;
			
			// Bail if collapsible region highlighting is off
			if ((view != null) && (view.SyntaxEditor != null))
				if (view.SyntaxEditor.IsCollapsibleRegionHighlightingEnabled == false)
					return;

			// Find the node that begins at the view line
			IOutliningNode node = GetHighlightNode(viewLine);
			
			// Update the overlay snapshot
			if (node != null)
				HighlightSnapshotRange = node.SnapshotRange;
			else
				HighlightSnapshotRange = null;
		}

		#region Properties
		
		/// <summary>
		/// Gets or sets the <see cref="Brush"/> for the background of collapsed region boxes.
		/// </summary>
		/// <value>The <see cref="Brush"/> for the background of collapsed region boxes.</value>
		/// <remarks>
		/// If the syntax highlighting style has a non-null background color for the <see cref="DisplayItemClassificationTypes.CollapsibleRegion"/> classification type, that color will override this setting.
		/// </remarks>
		public Brush CollapsibleRegionBackgroundBrush {
			get {
				return (Brush)base.GetValue(CollapsibleRegionBackgroundBrushProperty);
			}
			set {
				base.SetValue(CollapsibleRegionBackgroundBrushProperty, value);
			}
		}
		
		/// <summary>
		/// Gets or sets the <see cref="Brush"/> for the foreground of collapsed region boxes.
		/// </summary>
		/// <value>The <see cref="Brush"/> for the foreground of collapsed region boxes.</value>
		/// <remarks>
		/// If the syntax highlighting style has a non-null foreground color for the <see cref="DisplayItemClassificationTypes.CollapsibleRegion"/> classification type, that color will override this setting.
		/// </remarks>
		public Brush CollapsibleRegionForegroundBrush {
			get {
				return (Brush)base.GetValue(CollapsibleRegionForegroundBrushProperty);
			}
			set {
				base.SetValue(CollapsibleRegionForegroundBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the highlighted snapshot range, invalidating the margin and updating the highlight geometry when it changes.
		/// </summary>
		private TextSnapshotRange? HighlightSnapshotRange {
			get {
				return highlightSnapshotRange;
			}
			set {
				// Only a real change triggers a redraw and a geometry rebuild, so repeated mouse
				// moves over one node stay cheap.
				if (highlightSnapshotRange != value) {
					highlightSnapshotRange = value;

					if (customDrawElement != null)
						customDrawElement.InvalidateVisual();

					UpdateGeometry();
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> for the background of the square boxes.
		/// </summary>
		/// <value>The <see cref="Brush"/> for the background of the square boxes.</value>
		/// <remarks>
		/// If the syntax highlighting style has a non-null background color for the <see cref="DisplayItemClassificationTypes.OutliningMarginSquare"/> classification type, that color will override this setting.
		/// </remarks>
		public Brush SquareBackgroundBrush {
			get {
				return (Brush)base.GetValue(SquareBackgroundBrushProperty);
			}
			set {
				base.SetValue(SquareBackgroundBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> for the line/plus/minus in the square boxes.
		/// </summary>
		/// <value>The <see cref="Brush"/> for the line/plus/minus in the square boxes.</value>
		/// <remarks>
		/// If the syntax highlighting style has a non-null foreground color for the <see cref="DisplayItemClassificationTypes.OutliningMarginSquare"/> classification type, that color will override this setting.
		/// </remarks>
		public Brush SquareForegroundBrush {
			get {
				return (Brush)base.GetValue(SquareForegroundBrushProperty);
			}
			set {
				base.SetValue(SquareForegroundBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> for the vertical rule in the margin.
		/// </summary>
		/// <value>The <see cref="Brush"/> for the vertical rule in the margin.</value>
		/// <remarks>
		/// If the syntax highlighting style has a non-null foreground color for the <see cref="DisplayItemClassificationTypes.OutliningMarginVerticalRule"/> classification type, that color will override this setting.
		/// </remarks>
		public Brush VerticalRuleBrush {
			get {
				return (Brush)base.GetValue(VerticalRuleBrushProperty);
			}
			set {
				base.SetValue(VerticalRuleBrushProperty, value);
			}
		}

		#endregion

		#region Control Event Overrides

		/// <summary>
		/// Builds the visual tree for the <see cref="EditorOutliningMargin"/> control when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// The handler on the old presenter is removed before the new template's presenter is
			// hooked, so a re-template never draws twice.
			if (customDrawElement != null)
				customDrawElement.CustomDraw -= new EventHandler<CustomDrawElementCustomDrawEventArgs>(OnCustomDraw);

			customDrawElement = this.GetTemplateChild(PresenterPartName) as CustomDrawElement;
			if (customDrawElement != null)
				customDrawElement.CustomDraw += new EventHandler<CustomDrawElementCustomDrawEventArgs>(OnCustomDraw);
		}

		/// <summary>
		/// Returns class-specific <see cref="AutomationPeer"/> subclasses.
		/// </summary>
		/// <returns><see cref="AutomationPeer"/> subclass.</returns>
		/// <remarks>
		/// A <see cref="EditorOutliningMarginAutomationPeer"/> subclass is provided by default.
		/// </remarks>
		protected override AutomationPeer OnCreateAutomationPeer() {
			return new EditorOutliningMarginAutomationPeer(this);
		}

		/// <summary>
		/// Invoked before an unhandled MouseLeave event reaches this element in its route.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseLeave(MouseEventArgs e) {
			base.OnMouseLeave(e);

			HighlightSnapshotRange = null;
		}

		/// <summary>
		/// Invoked before an unhandled MouseLeftButtonDown event reaches this element in its route.
		/// </summary>
		/// <param name="e">The event data.</param>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="e"/> is <see langword="null"/>.
		///	</exception>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			if (e == null) throw new ArgumentNullException("e");

			base.OnMouseLeftButtonDown(e);

			if (e.Handled)
				return;

			// Determine if double-click
			bool isDoubleClick = DateTime.Now.Subtract(lastMouseDownDateTime).TotalMilliseconds < CompatibilityHelper.MouseDoubleClickTime;

			// Handle single-click
			IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null) return;

			IHitTestResult hitTestResult = view.SyntaxEditor.HitTest(e.GetPosition(view.SyntaxEditor));
			// A click outside any view line does nothing.
			if (hitTestResult == null) return;
			IEditorViewLine viewLine = hitTestResult.ViewLine;
			if (viewLine == null)
				return;

			// Get area for outlining node box
			Rect lineRect = viewLine.Bounds;
			lineRect = view.TransformFromTextArea(lineRect);
			// The line bounds are mapped into the presenter's coordinates so they can be compared
			// with the mouse point taken relative to customDrawElement.
			lineRect = CompatibilityHelper.TransformToDescendant(view.VisualElement, customDrawElement).TransformBounds(lineRect);
			double totalWidth = customDrawElement.RenderSize.Width;

			// Calculate the size for the squared node
			int squareSize = Math.Max(5, (int)Math.Min(totalWidth - 2, lineRect.Height));
			// This must match the sizing in RenderMargin, or clicks would miss the drawn box.
			// Example: a 16-pixel line in a 14-wide margin gives an 11-pixel box 2 pixels below
			// the line top.
			if ((squareSize % 2) == 0) squareSize -= 1;  // -1 avoids a blurry look
			// The hit box starts at x 0, while the drawn box starts at x 1.
			Rect squareRect = new Rect(0, lineRect.Y + Math.Floor((lineRect.Height - squareSize) / 2), squareSize, squareSize);
			// This clamp accounts for the top being clipped by a horizontal scroll bar.
			if (squareRect.Y < 0)
				squareRect.Y = 0;  // Accounts for the top being clipped if there's a horizontal scroll bar

			// Check mouse position
			Point mousePoint = e.GetPosition(customDrawElement);
			if (squareRect.Contains(mousePoint)) {
				// Get the node(s) beginning on the line
				var nodes = outliningManager.GetStartingNodes(new TextSnapshotRange(view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffsetIncludingLineTerminator));
				if (nodes != null) {
					bool handled = false;
					bool firstExpandedNode = true;
					// TextRange.Deleted marks that no range has been expanded yet during this
					// click.
					TextRange firstExpandedRange = TextRange.Deleted;
					// Only the first collapsed node starting on the line is expanded per click.
					// Nested collapsed nodes stay collapsed until later clicks.
					foreach (IOutliningNode node in nodes) {
						if ((node != null) && node.IsCollapsed) {
							TextRange nodeRange = node.SnapshotRange.TextRange;
							if ((!firstExpandedRange.IsDeleted) && (firstExpandedRange.Contains(nodeRange)))
								break;
							firstExpandedRange = nodeRange;
							node.IsCollapsed = false;
							firstExpandedNode = false;
							handled = true;
							break;
						}
					}
					// When nothing was collapsed, the click collapses every expanded node starting
					// on this line. Nested nodes that start on the same line are collapsed too.
					if (firstExpandedNode) {
						// If no node was expanded, collapse the expanded nodes
						foreach (IOutliningNode node in nodes) {
							if ((node != null) && !node.IsCollapsed) {
								CollapseNodesStartingOnLine(node);
								handled = true;
							}
						}
					}
					if (handled)
						return;
				}
			}

			// The click time is only recorded when the click did not toggle a box. A box click
			// therefore never starts a double-click interval. isDoubleClick was computed above,
			// before this update.
			lastMouseDownDateTime = DateTime.Now;

			// A double-click elsewhere in the margin collapses the same node that the mouse-over
			// highlight shows.
			if (isDoubleClick) {
				IOutliningNode node = GetHighlightNode(viewLine);
				if (node != null)
					node.IsCollapsed = true;
			}
		}

		/// <summary>
		/// Invoked before an unhandled MouseMove event reaches this element in its route.
		/// </summary>
		/// <param name="e">The event data.</param>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="e"/> is <see langword="null"/>.
		///	</exception>
		protected override void OnMouseMove(MouseEventArgs e) {
			if (e == null) throw new ArgumentNullException("e");

			base.OnMouseMove(e);

			if (e.Handled)
				return;

			// Highlight the node under the mouse
			if (this.IsMouseOver) {
				var hitTestResult = view.SyntaxEditor.HitTest(e.GetPosition(view.SyntaxEditor));
				// The hit test can return null. UpdateHighlightSnapshotRange then keeps the
				// current highlight.
				UpdateHighlightSnapshotRange(hitTestResult);
			}
		}

		#endregion

		#region IEditorViewMargin Implementation

		/// <summary>
		/// Gets the <see cref="Ordering"/> instances that determine where the instance should be located in an ordered list.
		/// </summary>
		/// <value>The <see cref="Ordering"/> instances that determine where the instance should be located in an ordered list.</value>
		/// <remarks>This property returns <see langword="null"/> if the instance has no contraints with any other instances.</remarks>
		public virtual IEnumerable<Ordering> Orderings {
			get {
				// A null value means there are no ordering constraints with other margins.
				return null;
			}
		}

		/// <summary>
		/// Gets the placement enumeration value.
		/// </summary>
		/// <value>Default value is <see cref="EditorViewMarginPlacement.ScrollableLeft"/>.</value>
		/// <remarks>This value is used by the host to determine where the margin should be positioned relative to the text area.</remarks>
		public virtual EditorViewMarginPlacement Placement {
			get {
				return EditorViewMarginPlacement.ScrollableLeft;
			}
		}

		/// <summary>
		/// Gets the <see cref="IEditorView"/> the element belongs to.
		/// </summary>
		/// <value>The <see cref="IEditorView"/> instance the element belongs to.</value>
		public IEditorView View {
			get {
				return view;
			}
		}
		
		/// <summary>
		/// Gets the <see cref="FrameworkElement"/> that's actually added to the visual tree when the instance is displayed.
		/// </summary>
		/// <value>The <see cref="FrameworkElement"/> that's actually added to the visual tree when the instance is displayed.</value>
		/// <remarks>
		/// This may differ from <see cref="M:ITextViewMargin.VisualElement"/> and be a wrapper around it.
		/// </remarks>
		public FrameworkElement VisualElement {
			get {
				return this;
			}
		}
		
		#endregion
		
	}

}
