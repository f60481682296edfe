/*
 * Keeps the editor view's horizontal and vertical scroll bars in step with the view and turns
 * scroll bar and touch input into view scrolling. The bars are created once, by
 * CreateHorizontalScrollBar and CreateVerticalScrollBar, which must run before
 * NotifyScrollBarUIChanged, UpdateScrollBarRanges, ScrollHorizontally, ScrollVertically and
 * StopAccelerationTimer, because those use the bars without null checks. The horizontal value is a
 * pixel offset. The vertical value is a line index, or a character offset when word wrap is on.
 * The view pushes its state in through UpdateScrollBarRanges and the Scroll* methods, and user
 * scrolls flow back out through the Scroll handlers. The ignoreScroll flag and the acceleration
 * timer are the state shared across these paths.
 */
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	using ActiproSoftware.Windows.Controls.SyntaxEditor;
	using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
	using ActiproSoftware.Text;
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Threading;
	using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

	/// <summary>
	/// Represents logic to manage the appearance and behavior of scrollbars.
	/// </summary>
	internal class EditorViewScrollBarManager {

		private EditorView view;

		/// <summary>
		/// Non-null from the first small-step scroll made with the left button pressed until
		/// StopAccelerationTimer runs; while non-null, later small steps create no new timer.
		/// </summary>
		private DispatcherTimer accelerationTimer;

		private ScrollBar horizontalScrollBar;
		/// <summary>
		/// Base horizontal step recorded by UpdateHorizontalScrollBarRanges; StopAccelerationTimer
		/// restores it, and acceleration uses it as its unit.
		/// </summary>
		private int horizontalScrollBarSmallChange;
		/// <summary>
		/// Snapshots taken in OnViewManipulationStarting; deltas apply the cumulative translation
		/// to these starting values, not to the bars' current values.
		/// </summary>
		private double manipulationLineHeight;
		private double manipulationStartHorizontalScrollBarValue;
		private double manipulationStartVerticalScrollBarValue;
		/// <summary>
		/// Set while ScrollHorizontally and ScrollVertically write bar values, so both Scroll
		/// handlers return early and do not feed the change back into the view.
		/// </summary>
		private bool ignoreScroll;
		private ScrollBar verticalScrollBar;

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewScrollBarManager"/> class.
		/// </summary>
		/// <param name="view">The <see cref="EditorView"/> instance</param>
		public EditorViewScrollBarManager(EditorView view) {
			this.view = view;

			// The manipulation handlers act only once both bars exist.
			view.ManipulationCompleted += OnViewManipulationCompleted;
			view.ManipulationStarting += OnViewManipulationStarting;
			view.ManipulationDelta += OnViewManipulationDelta;
		}

		/// <summary>
		/// Creates the horizontal scroll bar.
		/// </summary>
		internal ScrollBar CreateHorizontalScrollBar() {
			// Lazy and idempotent: later calls return the same bar, so handlers are never attached
			// twice.
			if (horizontalScrollBar == null) {
				horizontalScrollBar = new ScrollBar() {
					Orientation = Orientation.Horizontal,
					SmallChange = 1
				};

				System.Windows.Automation.AutomationProperties.SetAutomationId(horizontalScrollBar, "horizontalScrollBar");
				// Pressing and releasing the mouse both end acceleration, which restores the bar's
				// base SmallChange.
				horizontalScrollBar.PreviewMouseLeftButtonDown += OnHorizontalScrollBarPreviewMouseLeftButtonDown;
				horizontalScrollBar.PreviewMouseLeftButtonUp += OnHorizontalScrollBarPreviewMouseLeftButtonUp;
				horizontalScrollBar.Scroll += OnHorizontalScrollBarScroll;
			}
			return horizontalScrollBar;
		}

		/// <summary>
		/// Creates the vertical scroll bar.
		/// </summary>
		internal ScrollBar CreateVerticalScrollBar() {
			if (verticalScrollBar == null) {
				verticalScrollBar = new ScrollBar() {
					Orientation = Orientation.Vertical,
					SmallChange = 1
				};

				System.Windows.Automation.AutomationProperties.SetAutomationId(verticalScrollBar, "verticalScrollBar");
				verticalScrollBar.PreviewMouseLeftButtonDown += OnVerticalScrollBarPreviewMouseLeftButtonDown;
				verticalScrollBar.PreviewMouseLeftButtonUp += OnVerticalScrollBarPreviewMouseLeftButtonUp;
				verticalScrollBar.Scroll += OnVerticalScrollBarScroll;
			}
			return verticalScrollBar;
		}

		/// <summary>
		/// Translates the ScrollBarVisibility to the real Visibility setting
		/// </summary>
		private static Visibility GetResolvedVisibility(ScrollBarVisibility scrollBarVisibility) {
			// Disabled and Hidden both collapse the bar here, so Visible and Auto show it.
			if (scrollBarVisibility == ScrollBarVisibility.Disabled || scrollBarVisibility == ScrollBarVisibility.Hidden) {
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		/// <summary>
		/// Gets the maximum value of the horizontal scroll bar.
		/// </summary>
		internal int HorizontalScrollBarMaximum {
			// Reports 0 before the bar is created.
			get {
				if (this.horizontalScrollBar == null)
					return 0;
				else
					return (int)this.horizontalScrollBar.Maximum;
			}
		}

		/// <summary>
		/// Notifies that scroll bar UI properties have changed.
		/// </summary>
		internal void NotifyScrollBarUIChanged() {
			// A single-line editor pins both bars at zero and collapses their containers; a bar
			// with no UIElement parent is left as it is.
			if (!view.SyntaxEditor.IsMultiLine) {
				horizontalScrollBar.Value = 0;
				verticalScrollBar.Value = 0;

				UIElement container = horizontalScrollBar.Parent as UIElement;
				if (container != null)
					container.Visibility = Visibility.Collapsed;
				container = verticalScrollBar.Parent as UIElement;
				if (container != null)
					container.Visibility = Visibility.Collapsed;
			}
			else {
				if (view.SyntaxEditor.IsWordWrapEnabled) {

					horizontalScrollBar.Value = 0;
					// With word wrap the horizontal bar is enabled only when neither tray template
					// is set.
					horizontalScrollBar.IsEnabled = ((this.view.SyntaxEditor.ScrollBarTrayLeftTemplate == null) && (this.view.SyntaxEditor.ScrollBarTrayRightTemplate == null));

					UIElement container = horizontalScrollBar.Parent as UIElement;
					// An enabled bar means no tray is present, so the container collapses;
					// otherwise the container follows HorizontalScrollBarVisibility.
					if (container != null)
						container.Visibility = horizontalScrollBar.IsEnabled ? Visibility.Collapsed : GetResolvedVisibility(view.SyntaxEditor.HorizontalScrollBarVisibility);
					container = verticalScrollBar.Parent as UIElement;
					if (container != null)
						container.Visibility = GetResolvedVisibility(view.SyntaxEditor.VerticalScrollBarVisibility);
				}
				else {
					// Re-enables the bar, which the word-wrap branch may have disabled.
					horizontalScrollBar.IsEnabled = true;

					UIElement container = horizontalScrollBar.Parent as UIElement;
					if (container != null)
						container.Visibility = GetResolvedVisibility(view.SyntaxEditor.HorizontalScrollBarVisibility);
					container = verticalScrollBar.Parent as UIElement;
					if (container != null)
						container.Visibility = GetResolvedVisibility(view.SyntaxEditor.VerticalScrollBarVisibility);
				}
			}
		}

		/// <summary>
		/// Called when the horizontal scrollbar's PreviewMouseLeftButtonDown event is fired.
		/// </summary>
		private void OnHorizontalScrollBarPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			StopAccelerationTimer();
		}

		/// <summary>
		/// Called when the horizontal scrollbar's PreviewMouseLeftButtonUp event is fired.
		/// </summary>
		private void OnHorizontalScrollBarPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			StopAccelerationTimer();
		}

		/// <summary>
		/// Called when the horizontal scrollbar scrolls.
		/// </summary>
		private void OnHorizontalScrollBarScroll(object sender, ScrollEventArgs e) {
			if (ignoreScroll)
				return;

			// Truncates to whole pixels, and assigns only when the value differs.
			int firstVisibleX = (int)e.NewValue;
			if (view.FirstVisibleX != firstVisibleX)
				view.FirstVisibleX = firstVisibleX;

			ProcessScrollEventForAcceleration(horizontalScrollBar, e);
		}

		/// <summary>
		/// Called when the vertical scrollbar's PreviewMouseLeftButtonDown event is fired.
		/// </summary>
		private void OnVerticalScrollBarPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			StopAccelerationTimer();
		}

		/// <summary>
		/// Called when the vertical scrollbar's PreviewMouseLeftButtonUp event is fired.
		/// </summary>
		private void OnVerticalScrollBarPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			StopAccelerationTimer();
		}

		/// <summary>
		/// Called when the vertical scrollbar scrolls.
		/// </summary>
		private void OnVerticalScrollBarScroll(object sender, ScrollEventArgs e) {
			if (ignoreScroll)
				return;

			double lineHeight = view.SyntaxEditor.LineHeight;

			switch (e.ScrollEventType) {
				case ScrollEventType.LargeDecrement:
					// A page is the viewport height less one line, but never less than one line.
					// For example, a 400-pixel viewport with 16-pixel lines moves 384 pixels.
					view.Scroller.ScrollVerticallyByPixels(-Math.Max(lineHeight, view.TransformToTextArea(view.TextAreaViewportBounds).Height - lineHeight));
					break;
				case ScrollEventType.LargeIncrement:
					view.Scroller.ScrollVerticallyByPixels(Math.Max(lineHeight, view.TransformToTextArea(view.TextAreaViewportBounds).Height - lineHeight));
					break;
				case ScrollEventType.SmallDecrement:
					// Small steps move exactly one LineHeight in pixels, whatever the bar's
					// SmallChange is.
					view.Scroller.ScrollVerticallyByPixels(-lineHeight);
					break;
				case ScrollEventType.SmallIncrement:
					view.Scroller.ScrollVerticallyByPixels(lineHeight);
					break;
				default:
					// Thumb drags and other jumps are resolved from the raw value to the start of
					// a view line.
					TextPosition firstVisiblePosition = VerticalScrollBarValueToPosition((int)e.NewValue);
					double firstVisiblePositionPixelDelta = 0;
					double partialLineOffset = ((int)e.NewValue > firstVisiblePosition.Line) ? 0.99 : e.NewValue - Math.Floor(e.NewValue);
					if (partialLineOffset > 0) {
						// The pixel delta is scaled by the height, margins included, of the line
						// currently first visible, not the target line.
						IEditorViewLine firstVisibleLine = view.VisibleViewLines.FirstOrDefault();
						if (firstVisibleLine != null)
							firstVisiblePositionPixelDelta = (firstVisibleLine.TopMargin + firstVisibleLine.Size.Height + firstVisibleLine.BottomMargin) * partialLineOffset;
					}
					// The view is updated only when the position or the pixel delta changes.
					if ((view.FirstVisiblePosition != firstVisiblePosition) || (view.FirstVisiblePositionPixelDelta != firstVisiblePositionPixelDelta))
						view.SetFirstVisiblePosition(firstVisiblePosition, firstVisiblePositionPixelDelta);
					break;
			}

			ProcessScrollEventForAcceleration(verticalScrollBar, e);
		}

		/// <summary>
		/// Called when a manipulation on the view is complete.
		/// </summary>
		private void OnViewManipulationCompleted(object sender, ManipulationCompletedEventArgs e) {
			// Marks the completed manipulation handled only for device input once both bars exist.
			if (e != null && e.Device != null && horizontalScrollBar != null && verticalScrollBar != null)
				e.Handled = true;
		}

		/// <summary>
		/// Called when a manipulation delta occurs on the view.
		/// </summary>
		private void OnViewManipulationDelta(object sender, ManipulationDeltaEventArgs e) {
			if ((e != null) && (!e.Handled) && (e.Device != null) && (horizontalScrollBar != null) && (verticalScrollBar != null)) {
				// Only pure translations (scale exactly 1 on both axes) scroll, and not while a
				// touch selection is in progress.
				if ((e.DeltaManipulation.Scale.X == 1) && (e.DeltaManipulation.Scale.Y == 1) && (!view.IsTouchSelecting)) {
					var totalManipulation = e.CumulativeManipulation;

					// Any vertical movement in this delta takes the vertical path, so a single
					// delta scrolls one axis only.
					if (e.DeltaManipulation.Translation.Y != 0) {
						// Get the number of lines to scroll
						double lineDelta = Math.Round(totalManipulation.Translation.Y / Math.Max(1, manipulationLineHeight));

						// Process the scroll
						if (lineDelta != 0) {
							// Determine positions
							int startVerticalScrollValue;
							TextPosition firstVisiblePosition;
							if (view.SyntaxEditor.IsWordWrapEnabled) {
								// wordwrap mode
								TextPosition manipulationStartPosition = view.OffsetToPosition((int)manipulationStartVerticalScrollBarValue);
								manipulationStartPosition = view.PositionFinder.GetPositionForLineDelta(manipulationStartPosition, (int)-lineDelta, false, false);
								startVerticalScrollValue = (int)Math.Max(0, Math.Round(Math.Min(verticalScrollBar.Maximum, view.PositionToOffset(manipulationStartPosition))));
							}
							else {
								// non-wordwrap mode
								TextPosition manipulationStartPosition = new TextPosition((int)manipulationStartVerticalScrollBarValue, 0);
								manipulationStartPosition = view.PositionFinder.GetPositionForLineDelta(manipulationStartPosition, (int)-lineDelta, false, false);
								startVerticalScrollValue = (int)Math.Max(0, Math.Round(Math.Min(verticalScrollBar.Maximum, manipulationStartPosition.Line)));
							}
							// Snaps to the start of a view line and sets the position without any
							// pixel delta.
							firstVisiblePosition = VerticalScrollBarValueToPosition(startVerticalScrollValue);

							view.FirstVisiblePosition = firstVisiblePosition;
						}
					}
					else {
						// Dragging right moves content right, so the cumulative X is subtracted.
						// For example, a start of 100 with X = 30 gives 70, clamped to [0,
						// Maximum].
						int startHorizontalScrollValue = Math.Max(0, (int)Math.Round(Math.Min(horizontalScrollBar.Maximum, manipulationStartHorizontalScrollBarValue - totalManipulation.Translation.X)));
						view.FirstVisibleX = startHorizontalScrollValue;
					}

					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Called when a manipulation is starting on the view.
		/// </summary>
		private void OnViewManipulationStarting(object sender, ManipulationStartingEventArgs e) {
			if (horizontalScrollBar != null && verticalScrollBar != null) {
				this.manipulationStartHorizontalScrollBarValue = horizontalScrollBar.Value;
				this.manipulationStartVerticalScrollBarValue = verticalScrollBar.Value;
				// The drag-to-lines ratio uses the first visible line's height, or 20 when no line
				// is visible, fixed for the whole gesture.
				this.manipulationLineHeight = ((view.VisibleViewLines.Count > 0) ? view.VisibleViewLines[0].Bounds.Height : 20);

				// Restricts the gesture to translation, so no scale deltas arrive.
				e.Mode = ManipulationModes.Translate;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Converts the specified position to a vertical scroll bar value.
		/// </summary>
		private int PositionToVerticalScrollBarValue(TextPosition position) {
			// The inverse of VerticalScrollBarValueToPosition; the units must agree with
			// UpdateScrollBarRanges.
			if (view.SyntaxEditor.IsWordWrapEnabled)
				return view.PositionToOffset(position);
			else
				return position.Line;
		}

		/// <summary>
		/// Starts acceleration for scrollbar scrolling.
		/// </summary>
		private void ProcessScrollEventForAcceleration(ScrollBar scrollBar, ScrollEventArgs e) {
			// Only arrow-style small steps trigger acceleration.
			switch (e.ScrollEventType) {
				case ScrollEventType.SmallDecrement:
				case ScrollEventType.SmallIncrement:
					// When the settings below rule out acceleration, the timer is still created
					// but never started, so it blocks re-creation until StopAccelerationTimer.
					if ((accelerationTimer == null) && (Mouse.LeftButton == MouseButtonState.Pressed)) {
						accelerationTimer = new DispatcherTimer();

						// Acceleration needs a maximum above 1 and an interval longer than 250 ms.
						if ((view.SyntaxEditor != null) &&
							(view.SyntaxEditor.ScrollBarAccelerationMaximum > 1) &&
							(view.SyntaxEditor.ScrollBarAccelerationInterval > TimeSpan.FromMilliseconds(250))
						) {
							// Horizontal steps grow in multiples of the base pixel step, vertical
							// steps by 1.
							int unit = (scrollBar.Orientation == Orientation.Horizontal) ? horizontalScrollBarSmallChange : 1;
							int max = unit * view.SyntaxEditor.ScrollBarAccelerationMaximum;

							// The tick interval is capped at 10 seconds.
							accelerationTimer.Interval = (view.SyntaxEditor.ScrollBarAccelerationInterval > TimeSpan.FromSeconds(10)) ? TimeSpan.FromSeconds(10) : view.SyntaxEditor.ScrollBarAccelerationInterval;
							// Each tick adds one unit until SmallChange reaches max minus one
							// unit; the next tick sets max and stops. For example, with unit 1 and
							// max 4, 1 becomes 2, then 3, then 4 and the timer stops. A value
							// already above max resets to 2 units.
							accelerationTimer.Tick += (sender2, e2) => {
								if (scrollBar.SmallChange == (max - unit)) {
									scrollBar.SmallChange = max;
									accelerationTimer.Stop();
								}
								else if (scrollBar.SmallChange < max) {
									scrollBar.SmallChange += unit;
								}
								else
									scrollBar.SmallChange = 2 * unit;
							};
							accelerationTimer.Start();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Scrolls the text view horizontally.
		/// </summary>
		/// <param name="firstVisibleX">The first visible horizontal pixel within the <see cref="EditorView"/>.</param>
		internal void ScrollHorizontally(int firstVisibleX) {
			// Guards the write so the Scroll handler does not echo it back to the view.
			ignoreScroll = true;
			horizontalScrollBar.Value = firstVisibleX;
			ignoreScroll = false;
		}

		/// <summary>
		/// Scrolls the text view vertically.
		/// </summary>
		internal void ScrollVertically(TextPosition firstVisiblePosition, double firstVisiblePositionPixelDelta) {
			// Does nothing while ViewportSize is zero, as it is before any vertical range has been
			// set.
			if (verticalScrollBar.ViewportSize == 0)
				return;

			ignoreScroll = true;

			// When scrolling past the end is allowed, the clamp below leaves only the last line in
			// view.
			int visibleLineCount = view.SyntaxEditor.CanScrollPastDocumentEnd ? 1 : view.VisibleViewLines.FullyVisibleCount;

			double verticalScrollValue = this.PositionToVerticalScrollBarValue(firstVisiblePosition);

			// Adjust for the partial visible line
			if (firstVisiblePositionPixelDelta > 0) {
				IEditorViewLine firstVisibleLine = view.VisibleViewLines.FirstOrDefault();
				if (firstVisibleLine != null) {
					if (firstVisibleLine.Visibility == TextViewLineVisibility.PartiallyVisible) {
						double firstVisibleLineLineHeight = firstVisibleLine.TopMargin + firstVisibleLine.Size.Height + firstVisibleLine.BottomMargin;
						if (firstVisibleLineLineHeight > 0) {
							double firstVisiblePositionLinePercentage = Math.Max(0, Math.Min(1, view.FirstVisiblePositionPixelDelta / firstVisibleLineLineHeight));
							verticalScrollValue += firstVisiblePositionLinePercentage;
						}
					}
				}
			}

			// Validate the range
			if (!view.SyntaxEditor.IsMultiLine)
				verticalScrollValue = 0;
			else if (view.SyntaxEditor.IsWordWrapEnabled)
				verticalScrollValue = Math.Max(0, Math.Min(verticalScrollValue, view.CurrentSnapshot.Length));
			else
				verticalScrollValue = Math.Max(0, Math.Min(verticalScrollValue, (double)(view.CurrentSnapshot.Lines.Count - visibleLineCount))); 

			// Update the visual lines to the scroll bar
			if (verticalScrollBar.Value != verticalScrollValue)
				verticalScrollBar.Value = verticalScrollValue;

			// Update the visible position
			TextPosition newFirstVisiblePosition = this.VerticalScrollBarValueToPosition((int)verticalScrollBar.Value);
			// Value is read back after WPF coerces it into [Minimum, Maximum], and truncated, so
			// any fraction is dropped when resolving the line.
			if (view.FirstVisiblePosition != newFirstVisiblePosition) {
				view.FirstVisiblePosition = newFirstVisiblePosition;
			}

			// Reset unconditionally; every path after it was set reaches this line.
			ignoreScroll = false;
		}

		/// <summary>
		/// Stops the accelleration timer.
		/// </summary>
		private void StopAccelerationTimer() {
			// Restores both base steps; this dereferences both bars.
			if (accelerationTimer != null) {
				horizontalScrollBar.SmallChange = horizontalScrollBarSmallChange;
				verticalScrollBar.SmallChange = 1;

				if (accelerationTimer.IsEnabled)
					accelerationTimer.Stop();
				accelerationTimer = null;
			}
		}

		/// <summary>
		/// Updates the horizontal scroll bar ranges.
		/// </summary>
		private void UpdateHorizontalScrollBarRanges(int maximum, int smallChange, int largeChange) {
			// Kept so acceleration and StopAccelerationTimer can return to this step.
			horizontalScrollBarSmallChange = smallChange;

			horizontalScrollBar.Maximum = maximum;
			horizontalScrollBar.SmallChange = smallChange;
			horizontalScrollBar.LargeChange = largeChange;
			// The viewport size equals the page size, which sets the thumb's proportion.
			horizontalScrollBar.ViewportSize = largeChange;
		}

		/// <summary>
		/// Updates the scrollbar ranges.
		/// </summary>
		internal void UpdateScrollBarRanges(bool updateHorizontal, bool updateVertical) {
			// Bounds are in text-area coordinates, the same space as the line widths used below.
			Rect textAreaBounds = view.TransformToTextArea(view.TextAreaViewportBounds);

			// Update horizontal scroll bar ranges if necessary
			if (updateHorizontal) {
				// With word wrap there is no horizontal range.
				if (view.SyntaxEditor.IsWordWrapEnabled)
					UpdateHorizontalScrollBarRanges(0, 0, 0);
				else {
					double maximumLineWidth = view.VisibleViewLines.GetMaximumWidth();
					// The range lets the widest visible line scroll until 15% of the width remains
					// in view, and is never below the current value, so the thumb is not clamped
					// back. For example, a 1000-pixel line in a 600-pixel area gives 490.
					int maximum = (int)Math.Max(horizontalScrollBar.Value, Math.Max(0, Math.Ceiling(maximumLineWidth - (((textAreaBounds.Width - 0)) * .85))));
					// One character width, capped at a fifth of the width (width taken as at least
					// 3), never below 1. For example, 8-pixel characters in a 600-pixel area give
					// 8.
					int smallChange = Math.Max(1, (int)Math.Min(view.SyntaxEditor.CharacterWidth, Math.Max(3, textAreaBounds.Width) / 5));
					// For example, 600 − 2×8 gives a page of 584 pixels; the page is never below
					// 3.
					int largeChange = Math.Max(3, (int)(textAreaBounds.Width - (2 * view.SyntaxEditor.CharacterWidth)));   // Back off by two characters
					UpdateHorizontalScrollBarRanges(maximum, smallChange, largeChange);
				}
			}

			// Update vertical scroll bar ranges if necessary
			if (updateVertical) {
				double scrollBarMaximum = 0;
				double largeChange = 3;

				if (view.SyntaxEditor.IsWordWrapEnabled) {
					// In wrap mode the range is in characters. The page is area / 300, capped at
					// the length; for example, 600×400 gives 800.
					scrollBarMaximum = view.CurrentSnapshot.Length;
					largeChange = Math.Min(scrollBarMaximum, (int)((textAreaBounds.Width * textAreaBounds.Height) / 300));  // Scrolling three to five logical lines seems to be correct
				}
				else {
					// Adds the whole lines that would fit in the empty space below the last line.
					// For example, 50 spare pixels with 16-pixel lines adds 3.
					int fullyVisibleLineIndex = view.VisibleViewLines.FullyVisibleCount;
					var lastViewLine = view.VisibleViewLines.LastOrDefault();
					if (lastViewLine != null) {
						double remainingPixels = textAreaBounds.Bottom - (lastViewLine.Bounds.Bottom + lastViewLine.BottomMargin);
						if (remainingPixels > 0)
							fullyVisibleLineIndex += (int)(remainingPixels / view.SyntaxEditor.LineHeight);
					}

					var totalEditorLineCount = view.CurrentSnapshot.Lines.Count;
					// For example, 100 lines with 25 visible gives 75; scrolling past the end
					// gives 99.
					scrollBarMaximum = Math.Max(0, totalEditorLineCount - (view.SyntaxEditor.CanScrollPastDocumentEnd ? 1 : fullyVisibleLineIndex));

					var firstViewLine = view.VisibleViewLines.FirstOrDefault();
					// A partially shown first line lowers the maximum by the fraction of it still
					// visible. For example, a 20-pixel line with a 5-pixel delta subtracts 0.75.
					if ((firstViewLine != null) && (firstViewLine.Visibility == TextViewLineVisibility.PartiallyVisible)) {
						double firstVisibleLineLineHeight = firstViewLine.TopMargin + firstViewLine.Size.Height + firstViewLine.BottomMargin;
						if (firstVisibleLineLineHeight > 0) {
							double firstVisiblePositionLinePercentage = Math.Max(0, Math.Min(1, (firstVisibleLineLineHeight - view.FirstVisiblePositionPixelDelta) / firstVisibleLineLineHeight));
							scrollBarMaximum = Math.Max(0, scrollBarMaximum - firstVisiblePositionLinePercentage);
						}
					}
					// A page is one line less than the visible count, never under 3.
					largeChange = Math.Max(3, fullyVisibleLineIndex - 1);  // Scroll pretty much a page to keep some visual anchor to the last scroll
				}

				UpdateVerticalScrollBarRanges(scrollBarMaximum, largeChange);
			}
		}

		/// <summary>
		/// Updates the vertical scroll bar ranges.
		/// </summary>
		private void UpdateVerticalScrollBarRanges(double maximum, double largeChange) {
			// Only Maximum and ViewportSize are set; vertical page steps are computed in pixels by
			// OnVerticalScrollBarScroll.
			verticalScrollBar.Maximum = maximum;
			verticalScrollBar.ViewportSize = largeChange;
		}

		/// <summary>
		/// Converts the specified vertical scroll bar value to a position.
		/// </summary>
		private TextPosition VerticalScrollBarValueToPosition(int value) {
			// In wrap mode the value is an offset; the start of its view line is returned, so a
			// mid-line offset snaps back to the line start.
			if (view.SyntaxEditor.IsWordWrapEnabled)
				return view.GetViewLine(value).StartPosition;
			else
				return view.GetViewLine(new TextPosition(value, 0)).StartPosition;
		}
	}
}
