using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>
	/// Provides a base class for implementing a text line number view margin.
	/// </summary>
	[TemplatePart(Name = PresenterPartName, Type = typeof(CustomDrawElement))]
	[DesignTimeVisible(false)]
	public abstract class TextLineNumberMarginBase : Control {

		// Private fields
		private int assetCacheVersion;
		private CustomDrawElement customDrawElement;
		private ITextView view;

		// Private constants
		private const string PresenterPartName = "PART_Presenter";

		/// <summary>
		/// Initializes a new instance of the <see cref="TextLineNumberMarginBase"/> class.
		/// </summary>
		/// <param name="view">An <see cref="ITextView"/> implementation.</param>
		/// <exception cref="System.ArgumentNullException">The <paramref name="view"/> is a null reference (Nothing in Visual Basic).</exception>
		protected TextLineNumberMarginBase(ITextView view) {
            if (view == null)
                throw new ArgumentNullException("view");

            // Cache the values
            this.view = view;

            // Hook up events
            view.MarginsDestroyed  += new EventHandler(this.OnViewMarginsDestroyed);
            // TextAreaLayout drives both the width recheck and the repaint. It and
            // MarginsDestroyed are unhooked together in OnViewMarginsDestroyed, so the view's
            // event lists stop referencing this margin once its margins are destroyed.
            view.TextAreaLayout    += new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
        }

		/// <summary>
		/// Checks for an update to the asset cache and updates as necessary.
		/// </summary>
		private void CheckForAssetCacheUpdate() {
            if (this.View != null) {
				RenderingCacheData assetCache = this.View.SyntaxEditor.RenderingCache[this.View];
                // Properties are reassigned only when the cache version moves, so the repeated
                // calls from layout and rendering usually cost a single comparison.
                if (assetCache.Version != this.assetCacheVersion) {
                    this.assetCacheVersion = assetCache.Version;

					this.Background = assetCache.LineNumberMarginBackground;
					// A null cached font family falls back to the editor's own
					// LineNumberMarginFontFamily.
					this.FontFamily = assetCache.LineNumberMarginFontFamily ?? this.View.SyntaxEditor.LineNumberMarginFontFamily;
					this.FontSize = assetCache.LineNumberMarginFontSize;
					this.Foreground = assetCache.LineNumberMarginForeground;
				}
			}
		}

		/// <summary>
		/// Checks for dynamic width changes.
		/// </summary>
		internal void CheckForWidthChange() {
            // With no presenter part there is nothing to size. A collapsed margin keeps its last
            // width until it is visible again.
            if ((this.customDrawElement != null) && (this.Visibility == Visibility.Visible)) {
				this.CheckForAssetCacheUpdate();

                // Measure the width of as many digits as the line count has
                int columnCount = view.CurrentSnapshot.Lines.Count.ToString(CultureInfo.CurrentCulture).Length;
                Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
                double emSize = this.FontSize;
#pragma warning disable 618
                // Width is measured on a run of '0' characters as long as the digit count of the
                // line count. 1234 lines gives "0000" and 10000 lines gives "00000", so the strip
                // only widens when the count gains a digit.
                FormattedText formatted = new FormattedText(new String('0', columnCount), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, emSize, this.Foreground, null, TextOptions.GetTextFormattingMode(this));
#pragma warning restore 618
                // Rounded up to whole device-independent pixels so the widest number is not
                // clipped by a fractional width.
                double width = Math.Ceiling(formatted.WidthIncludingTrailingWhitespace);

				// Update the minimum width
				if (this.customDrawElement.MinWidth != width)
					this.customDrawElement.MinWidth = width;
			}
		}

		/// <summary>
		/// Occurs when the <see cref="CustomDrawElement.CustomDraw"/> event of the the background element is raised.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="CustomDrawElementCustomDrawEventArgs"/> that contains the event data.</param>
		private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
			this.RenderMargin(e.DrawingContext);
		}

		/// <summary>
		/// Called when the <see cref="ITextView.MarginsDestroyed"/> event is raised.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		private void OnViewMarginsDestroyed(object sender, EventArgs e) {
			// Unhook events
			view.MarginsDestroyed  -= new EventHandler(this.OnViewMarginsDestroyed);
			view.TextAreaLayout    -= new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		/// <summary>
		/// Called when the <see cref="ITextView.TextAreaLayout"/> event is raised.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="TextViewTextAreaLayoutEventArgs"/> that contains the event data.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			// Repaint the control if required
            if ((this.customDrawElement != null) && (this.Visibility == Visibility.Visible)) {
				// Width is rechecked before the repaint, so a line count that gains a digit widens
				// the strip before numbers are drawn into it.
				this.CheckForWidthChange();
				this.customDrawElement.InvalidateVisual();
			}
		}

		/// <summary>
		/// Renders the margin.
		/// </summary>
		/// <param name="drawingContext">The <see cref="DrawingContext"/> to draw into.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void RenderMargin(DrawingContext drawingContext) {
			// Refresh asset cache
			this.CheckForAssetCacheUpdate();

			// Exit if the drawing context is null
			if (drawingContext == null)
				return;

			// Render the visible lines
            double baseline = Double.NaN;
			ITextViewLineCollection viewLines = this.view.VisibleViewLines;
            Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
            double emSize = this.FontSize;
            Brush brush = this.Foreground;
            foreach (ITextViewLine viewLine in viewLines) {
                // Only the first segment of a word-wrapped line gets a number; continuation
                // segments stay blank.
                if (viewLine.WordWrapIndex == 0) {
#pragma warning disable 618
                    // Every number uses the same typeface and size, so the first text's baseline
                    // serves for all lines. y lines up the number's baseline with the line's: Top
                    // 40, line baseline 13 and text baseline 11 give y = 42. x right-aligns each
                    // number against the presenter's width.
                    FormattedText formatted = new FormattedText(viewLine.DisplayLineNumber.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, emSize, brush, null, TextOptions.GetTextFormattingMode(this));
#pragma warning restore 618

					// Cache the first rendered baseline
                    if (Double.IsNaN(baseline))
						baseline = formatted.Baseline;

					// Calc the horizontal offset
					double x = this.customDrawElement.RenderSize.Width - formatted.WidthIncludingTrailingWhitespace;

                    // Calculate the vertical offset
					double y = viewLine.Bounds.Top + viewLine.Baseline - baseline;

					// Draw
					drawingContext.DrawText(formatted, new Point(x, y));
				}
			}
		}

		/// <summary>
		/// Called when the <see cref="TextLineNumberMarginBase"/> is added to the visual tree.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Unhook events from old elements
			if (this.customDrawElement != null) {
				// The old presenter is unhooked first, so a reapplied template leaves no stale
				// element calling RenderMargin.
				this.customDrawElement.CustomDraw  -= new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
			}

			// Get references to elements
			this.customDrawElement  = this.GetTemplateChild(PresenterPartName) as CustomDrawElement;

			// Hook up events to new elements
			if (this.customDrawElement != null) {
                this.customDrawElement.CustomDraw  += new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
			}

			// Generically update the control
			this.CheckForWidthChange();
		}


		/// <summary>
		/// Returns the <see cref="ITextView"/> being used.
		/// </summary>
		/// <value></value>
		/// <returns>An <see cref="ITextView"/> object.</returns>
		protected ITextView View { get { return this.view; } }

		/// <summary>
		/// Gets the <see cref="FrameworkElement"/>.
		/// </summary>
		/// <value></value>
		/// <returns>The <see cref="FrameworkElement"/> object.</returns>
		public FrameworkElement VisualElement { get { return this; } }
	}
}
