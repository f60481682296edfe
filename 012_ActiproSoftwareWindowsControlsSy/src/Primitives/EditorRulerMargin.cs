using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using System.Collections.Generic;
using ActiproSoftware.Compatibility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>
	/// Provides an editor view margin that shows a ruler.
	/// </summary>
	[DesignTimeVisible(false)]
	[TemplatePart(Name = PresenterPartName, Type = typeof(CustomDrawElement))]
	public class EditorRulerMargin : Control, IEditorViewMargin {

		/// <summary>
		/// Initializes static members of the <see cref="EditorRulerMargin"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorRulerMargin() {
			// Neither a tab stop nor focusable, so keyboard focus passes over the ruler.
			IsTabStopProperty.OverrideMetadata(typeof(EditorRulerMargin), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorRulerMargin), new FrameworkPropertyMetadata(typeof(EditorRulerMargin)));
			FocusableProperty.OverrideMetadata(typeof(EditorRulerMargin), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorRulerMargin"/> class.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/> implementation.</param>
		public EditorRulerMargin(IEditorView view) {
            if (view == null)
                throw new ArgumentNullException("view");

			// Initialize data
			this.view = view;

			// Hook up events
            this.SetBinding(VisibilityProperty, CompatibilityHelper.CreateBinding(view.SyntaxEditor, "IsRulerMarginVisible", BindingMode.OneWay, new BooleanToVisibilityConverter()));
			// Visibility follows the editor's IsRulerMarginVisible one way. The two handlers below
			// are removed together when the view raises MarginsDestroyed.
			view.MarginsDestroyed          += new EventHandler(this.OnViewMarginsDestroyed);
			view.TextAreaLayout            += new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		#region IEditorViewMargin Implementation

		/// <summary>
		/// Gets the <see cref="EditorViewMarginPlacement"/>.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="EditorViewMarginPlacement"/> value.</returns>
		public virtual EditorViewMarginPlacement Placement { get { return EditorViewMarginPlacement.ScrollableTop; } }

		/// <summary>
		/// Gets the <see cref="FrameworkElement"/>.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="FrameworkElement"/> object.</returns>
		public FrameworkElement VisualElement { get { return this; } }

		#endregion

		#region IKeyedObject Implementation

		/// <summary>
		/// Gets the unique key that identifies this object.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="String"></see> containing the unique key that identifies this object.</returns>
		string ActiproSoftware.Text.Utility.IKeyedObject.Key { get { return "Ruler"; } }

		#endregion

		#region IOrderable Implementation

		/// <summary>
		/// Gets the orderings for this object.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.IEnumerable`1"></see> containing a set of named
		/// values.
		/// </returns>
		public virtual IEnumerable<ActiproSoftware.Text.Utility.Ordering> Orderings { get  { return null; } }

		#endregion


		// Private constants
		private const string PresenterPartName = "PART_Presenter";

		// Private fields
		private int assetCacheVersion;
		private CustomDrawElement customDrawElement;
		private double characterWidth = 12;
		private double firstVisibleX;
		private IEditorView view;
		/// <summary>
		/// Stays empty until the first layout event, and OnCustomDraw draws nothing while it is
		/// empty.
		/// </summary>
		private Rect viewportBounds = Rect.Empty;

		/// <summary>
		/// Checks for an update to the asset cache and updates as necessary.
		/// </summary>
		private void CheckForAssetCacheUpdate() {
			if (this.view != null) {
				RenderingCacheData assetCache = this.view.SyntaxEditor.RenderingCache[this.view];
				// Brushes are reassigned only when the rendering cache version changes.
				if (assetCache.Version != this.assetCacheVersion) {
                    this.assetCacheVersion = assetCache.Version;

					this.Background = assetCache.RulerMarginBackground;
					this.Foreground = assetCache.RulerMarginForeground;
				}
			}
		}

		/// <summary>
		/// Draws formatted text taking into account the specified flow direction.
		/// </summary>
		/// <param name="drawingContext">A <see cref="DrawingContext"/> with which to draw.</param>
		/// <param name="flowDirection">A <see cref="FlowDirection"/> value indicating the direction of the text.</param>
		/// <param name="text">The <see cref="FormattedText"/> to draw.</param>
		/// <param name="point">A <see cref="Point"/> indicating the upper left corner of the virtual box that coontains the text.</param>
		private static void DrawText(DrawingContext drawingContext, FlowDirection flowDirection, FormattedText text, Point point) {
			// For right-to-left flow the context is mirrored horizontally. Negating X puts the
			// mirrored text back at the left-to-right position the caller computed: an X of 50 is
			// drawn at -50, and the flip lands it at 50.
			ScaleTransform scaleTransform = (flowDirection == FlowDirection.RightToLeft) ? new ScaleTransform(-1, 1) : null;

			// Adjust only the FormattedText direction - not the positioning because the argument Point is always LeftToRight
			if (text.FlowDirection == FlowDirection.RightToLeft)
				point.X = -point.X;

			if (scaleTransform != null)
				drawingContext.PushTransform(scaleTransform);

			drawingContext.DrawText(text, point);

			// This pop pairs with the push above; without it, later drawing in the same context
			// would stay mirrored.
			if (scaleTransform != null)
				drawingContext.Pop();
		}

		/// <summary>
		/// Occurs when the <see cref="CustomDrawElement.CustomDraw"/> event of the the background element is raised.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="CustomDrawElementCustomDrawEventArgs"/> that contains the event data.</param>
		private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
			// Refresh asset cache
			this.CheckForAssetCacheUpdate();

			// Exit if invalid
			if (this.viewportBounds.IsEmpty)
				return;

			// This is the text area's left edge inside the ruler. Every x below is relative to it
			// and is shifted by this offset when drawn, which is why the loop bound subtracts it.
			double leftOffset = this.viewportBounds.Left;
			int column = 0;
			// Column 0 starts at the scrolled-out left edge of the text. With firstVisibleX 30 and
			// characterWidth 12, columns 0 to 2 sit at -30, -18 and -6 and are skipped but still
			// counted. Column 3 at 6 is the first drawn, so labels stay in step with the text.
			double x = -this.firstVisibleX;
			int tickHeight;
			FormattedText formatted;

			// Paint text and ticks
			while (x < this.RenderSize.Width - leftOffset) {
				// Ticks run from tickHeight down to the bottom, so a smaller value gives a longer
				// tick: every 10th column starts at 3 and gets a label, every 5th at 8, and all
				// others at 12. The 0.5 offset centres the 1-unit pen on a pixel so ticks render
				// sharp.
				tickHeight = 12;

				if (x >= 0) {
					if ((column % 10) == 0) {
						tickHeight = 3;

						formatted = new FormattedText(column.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, this.FlowDirection, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize, this.Foreground, null, TextOptions.GetTextFormattingMode(this));
						// Labels start 2 units right of their tick and 1 unit below the top edge.
						DrawText(e.DrawingContext, this.FlowDirection, formatted, new Point(x + 2 + leftOffset, 1));
					}
					else if ((column % 5) == 0)
						tickHeight = 8;

					// Paint ticks
					e.DrawingContext.DrawLine(new Pen(this.BorderBrush, 1), new Point(x + 0.5 + leftOffset, tickHeight), new Point(x + 0.5 + leftOffset, this.RenderSize.Height));

				}

				x += this.characterWidth;
				column++;
			}
		}

		/// <summary>
		/// Called when the <see cref="ITextView.MarginsDestroyed"/> event is raised.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		private void OnViewMarginsDestroyed(object sender, EventArgs e) {
			// Unhook events
			view.MarginsDestroyed          -= new EventHandler(this.OnViewMarginsDestroyed);
			view.TextAreaLayout            -= new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		/// <summary>
		/// Called when the <see cref="ITextView.TextAreaLayout"/> event is raised.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="TextViewTextAreaLayoutEventArgs"/> that contains the event data.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			// Refresh data
			this.characterWidth = this.view.SyntaxEditor.CharacterWidth;
			this.firstVisibleX = this.view.FirstVisibleX;
			// TextAreaViewportBounds is in the view's coordinates. Transforming it into this
			// margin's space gives the horizontal position of the text area under the ruler.
			this.viewportBounds = this.view.VisualElement.TransformToDescendant(this).TransformBounds(this.view.TextAreaViewportBounds);

			// Repaint the control if required
            if ((this.customDrawElement != null) && (this.Visibility == Visibility.Visible)) {
                // The values above are refreshed even while the ruler is hidden, so they are
                // current whenever the next draw happens.
                this.customDrawElement.InvalidateVisual();
            }
		}

		/// <summary>
		/// Called when the <see cref="EditorRulerMargin"/> is added to the visual tree.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Unhook events from old elements
			if (this.customDrawElement != null) {
				// The old presenter is unhooked first, so a reapplied template leaves no stale
				// element drawing the ruler.
				this.customDrawElement.CustomDraw  -= new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
			}

			// Get references to elements
			this.customDrawElement  = this.GetTemplateChild(PresenterPartName) as CustomDrawElement;

			// Hook up events to new elements
			if (this.customDrawElement != null) {
                this.customDrawElement.CustomDraw  += new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
			}
		}

		/// <summary>
		/// Gets an automation peer for this control.
		/// </summary>
		/// <returns>An automation peer for this control.</returns>
		protected override AutomationPeer OnCreateAutomationPeer() {
			return new EditorRulerMarginAutomationPeer(this);
		}

	}
}
