using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {

	// Represents a layout manager for a specific text snapshot state.
	internal class TextViewLineLayoutManager {

		#region InvalidatedRange

		// Represents a range of text that should be invalidated.
		private struct InvalidatedRange {
			/// <summary>
			/// Length change applied to every cached group after TextRange; it is zero when nothing
			/// was edited.
			/// </summary>
			internal int Delta;
			internal TextRange TextRange;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Cached offsets match currentSnapshot. pendingSnapshot holds the latest change until the
		/// next layout applies it.
		/// </summary>
		private ITextSnapshot currentSnapshot = null;
		private ITextSnapshot pendingSnapshot = null;
		/// <summary>
		/// Queued since the last layout. A single deleted-range entry at index 0 means invalidate
		/// everything.
		/// </summary>
		private List<InvalidatedRange> invalidatedRanges = new List<InvalidatedRange>();
		private TextViewLineLayoutGroupCache layoutGroupCache = new TextViewLineLayoutGroupCache();
		#endregion

		#region Events

		#region LayoutRequested
		/// <summary>
		/// Occurs when a layout should be requested.
		/// </summary>
		public event EventHandler LayoutRequested;
		#endregion

		#region LayoutRequired
		/// <summary>
		/// Occurs when a layout is required.
		/// </summary>
		public event EventHandler LayoutRequired;
		#endregion

		#endregion

		#region Constants

		// This is the threshold of the number of invalidated ranges from the last layout 
		// we should allow before a complete invalidation of lines occurs
		private const int InvalidRangeThreshold = 35;

		internal const double MaxParagraphWidth = 3578000.0d;
		#endregion

		#region Constructor

		/// <summary>
		/// A null change queues an invalidate-all. Applying it at once makes the initial snapshot
		/// current with an empty cache.
		/// </summary>
		internal TextViewLineLayoutManager(ITextSnapshot initialSnapshot) {
			this.SetPendingSnapshot(initialSnapshot, null);

			this.ApplyPendingSnapshot();
		}
		#endregion

		#region Properties

		#region CurrentSnapshot
		public ITextSnapshot CurrentSnapshot {
			get { return this.currentSnapshot; }
		}
		#endregion

		#region HasPendingInvalidateAll
		private bool HasPendingInvalidateAll {
			get {
				if (this.invalidatedRanges.Count > 0) {
					InvalidatedRange range = this.invalidatedRanges[0];
					// Checking index 0 alone is enough because InvalidateAllCore clears the list
					// before adding the marker.
					return range.TextRange.IsDeleted;
				}
				return false;
			}
		}
		#endregion

		#region HasPendingSnapshot
		public bool HasPendingSnapshot {
			get { return (this.pendingSnapshot != null) && (this.currentSnapshot != this.pendingSnapshot); }
		}
		#endregion

		#region PendingSnapshot
		public ITextSnapshot PendingSnapshot {
			get { return this.pendingSnapshot; }
		}
		#endregion

		#endregion

		#region Methods

		#region ApplyInvalidatedRanges
		/// <summary>
		/// Applies pending invalidated ranges.
		/// </summary>
		private void ApplyInvalidatedRanges() {

			// Update the cache
			if (this.layoutGroupCache.Count > 0) {
				// An empty cache has nothing to shift, but the queue is still cleared below.
				if (this.HasPendingInvalidateAll) {
					this.layoutGroupCache.Clear();
				} else {
					// Applied in queued order, so each delta lands on groups already shifted by
					// earlier changes.
					foreach (InvalidatedRange invalidatedRange in this.invalidatedRanges)
						this.layoutGroupCache.InvalidateTextRange(invalidatedRange.TextRange, invalidatedRange.Delta);
				}
			}

			// Clear it out
			if (this.invalidatedRanges.Count > 0)
				this.invalidatedRanges.Clear();
		}
		#endregion

		#region ApplyPendingSnapshot
		/// <summary>
		/// Applies the pending snapshot to the current snapshot.
		/// </summary>
		public void ApplyPendingSnapshot() {
			// Cached offsets are moved to the pending snapshot's terms before it becomes current.
			this.ApplyInvalidatedRanges();
			this.currentSnapshot = this.pendingSnapshot;
		}
		#endregion

		#region GetLayout
		/// <summary>
		/// Gets the <see cref="TextViewLineLayout"/> at the specified offset.
		/// </summary>
		/// <param name="view">The parent <see cref="ITextView"/>.</param>
		/// <param name="classificationTagAggregator">The current <see cref="IClassificationTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraLineSpacerTagAggregator">The current <see cref="IIntraLineSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraTextSpacerTagAggregator">The current <see cref="IIntraTextSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="offset">The offset to return.</param>
		/// <returns>
		///		A <see cref="TextViewLineLayout"/> instance that contains the formatted text.
		/// </returns>
		/// <remarks>
		/// This member is thread-safe.
		/// </remarks>
		public TextViewLineLayout GetLayout(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraLineSpacerTag> intraLineSpacerTagAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagAggregator, int offset) {
			if (this.currentSnapshot == null)
				return null;

			// Null when the offset lies past the last line.
			TextViewLineLayoutGroup layoutGroup = this.layoutGroupCache.GetLayoutGroup(view, classificationTagAggregator, intraLineSpacerTagAggregator, intraTextSpacerTagAggregator, offset);
			if (layoutGroup != null)
				return layoutGroup.GetLayout(offset);

			return null;
		}
		#endregion

		#region InvalidateAll
		/// <summary>
		/// Invalidates all existing text formattings.
		/// </summary>
		public void InvalidateAll() {
			this.InvalidateAllCore();

			// Raise the event
			EventHandler handler = this.LayoutRequested;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion

		#region InvalidateAllCore
		/// <summary>
		/// Invalidates all existing text formattings.
		/// </summary>
		/// <returns>
		///		A <see cref="Boolean"/> instance indicating if the invalidation took place.
		/// </returns>
		public bool InvalidateAllCore() {
			// Check if it was already invalidated
			if (this.HasPendingInvalidateAll)
				return false;

			// Need to clear these out because an invalidate all takes precedence
			this.invalidatedRanges.Clear();

			// TextRange.Deleted is the invalidate-all marker. Delta stays 0 because the whole
			// cache is cleared.
			this.invalidatedRanges.Add(new InvalidatedRange() { TextRange = TextRange.Deleted });

			return true;
		}
		#endregion

		#region InvalidateTextRange
		/// <summary>
		/// Invalidates existing text formattings in the specified <see cref="TextRange"/>.
		/// </summary>
		/// <param name="snapshotRange">The <see cref="TextSnapshotRange"/> to invalidate.</param>
		public void InvalidateTextRange(TextSnapshotRange snapshotRange) {
			// Check for a range in a different document
			if (snapshotRange.Snapshot.Document != this.CurrentSnapshot.Document) {
				// A range from another document cannot be translated, so everything is
				// invalidated.
				this.InvalidateAll();
				return;
			}

			// Translated because cached offsets are in current-snapshot terms. Delta 0: text is
			// reformatted, not resized.
			TextRange textRange = snapshotRange.TranslateTo(this.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange;
			this.InvalidateTextRangeCore(textRange, 0);

			// Raise the event
			EventHandler handler = this.LayoutRequested;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion

		#region InvalidateTextRangeCore
		/// <summary>
		/// Invalidates the specified <see cref="TextRange"/>.
		/// </summary>
		/// <param name="textRange">The <see cref="TextRange"/> to invalidate.</param>
		/// <param name="delta">The change in length of <paramref name="textRange"/>.</param>
		/// <returns>
		///		A <see cref="Boolean"/> instance indicating if the invalidation took place.
		/// </returns>
		private bool InvalidateTextRangeCore(TextRange textRange, int delta) {
			// A pending invalidate all takes precedence
			if (this.HasPendingInvalidateAll)
				return false;

			// Too many invalidate ranges?
			if (this.invalidatedRanges.Count > TextViewLineLayoutManager.InvalidRangeThreshold)
				return this.InvalidateAllCore();

			// Up to 36 ranges can queue; the next call replaces them with an invalidate-all. The
			// end is widened by 1 so a change at a line's end still overlaps its group's
			// end-of-line slot.
			this.invalidatedRanges.Add(new InvalidatedRange() { TextRange = new TextRange(textRange.StartOffset, textRange.EndOffset + 1), Delta = delta });

			return true;
		}
		#endregion

		#region PerformLayout
		/// <summary>
		/// Performs a text view layout based on current settings.
		/// </summary>
		/// <param name="view">The parent <see cref="ITextView"/>.</param>
		/// <param name="classificationTagAggregator">The current <see cref="IClassificationTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraLineSpacerTagAggregator">The current <see cref="IIntraLineSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraTextSpacerTagAggregator">The current <see cref="IIntraTextSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="viewportSize">The size of the text view.</param>
		/// <param name="firstVisiblePosition">The first visible text position to begin layout at.</param>
		/// <param name="firstVisiblePositionPixelDelta">The vertical pixel offset where the first visible line starts.</param>
		/// <param name="includePartiallyVisibleLines">Determines if partially visible lines are included in the result.</param>
		/// <param name="allowCache">Determines if the cache can be used.</param>
		/// <returns>
		///		A <see cref="TextViewLineLayoutCollection"/> instance that contains the formatted text.
		/// </returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public TextViewLineLayoutCollection PerformLayout(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraLineSpacerTag> intraLineSpacerTagAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagAggregator, Size viewportSize, TextPosition firstVisiblePosition, double firstVisiblePositionPixelDelta, bool includePartiallyVisibleLines, bool allowCache) {
			if ((this.currentSnapshot == null) || (view == null) || (view.SyntaxEditor == null) || (view.SyntaxEditor.RenderingCache == null) || (view.SyntaxEditor.Document == null))
				return null;

			// Pruned before the pending snapshot is applied.
			if (allowCache)
				this.layoutGroupCache.Prune(view.SyntaxEditor);

			// We apply the queued snapshot here instead of when the proper event is raised like
			// shown in the document as it allows us to do text margin updates at the same time
			this.ApplyPendingSnapshot();

			double lineHeight = view.SyntaxEditor.LineHeight;
			int totalDocSize = this.currentSnapshot.Length;
			// Starts negative by the pixel delta so the first line draws partly above the top
			// edge.
			double pixelOffset = -firstVisiblePositionPixelDelta;

			// Initialize results
			TextViewLineLayoutCollection sizes = new TextViewLineLayoutCollection();
			sizes.IsFirstLinePartiallyVisible = pixelOffset < 0;
			int layoutCount = 0;

			// Enumerate lines
			int firstVisibleOffset = view.PositionToOffset(firstVisiblePosition);
			// Using <= lets an empty last line at the document length be laid out.
			int i = firstVisibleOffset;
			while ( i <= totalDocSize) {

				// Get layout groups
				IList<TextViewLineLayoutGroup> layoutGroups = this.layoutGroupCache.GetLayoutGroups(view, classificationTagAggregator, intraLineSpacerTagAggregator, intraTextSpacerTagAggregator, i, viewportSize.Width, viewportSize.Height - pixelOffset, lineHeight, allowCache);
				// No ranges means i is past the last line.
				if (layoutGroups.Count == 0)
					break;

				// Enumerate layout groups
				foreach (TextViewLineLayoutGroup layoutGroup in layoutGroups) {

					// Enumerate layout lines
					foreach (TextViewLineLayout layout in layoutGroup.Items) {
						// Handle first line partial visibility
						// We are not calculating visual heights here, just doing a raw calculation to determine the number of visible lines
						if ((firstVisibleOffset > 0) && (layout.EndOffset <= firstVisibleOffset))
							continue;

						// Add to results
						layoutCount++;
						sizes.Add(layout);

						// Update top and bottom memebers
						pixelOffset += layout.TopMargin;
						// The top margin is added before the visuals' Y is set so they sit below
						// it. The bottom margin only moves the next line.
						if (layout.VisualBackground != null)
							layout.VisualBackground.Y = pixelOffset;
						if (layout.VisualForeground != null)
							layout.VisualForeground.Y = pixelOffset;
						pixelOffset += layout.Size.Height + layout.BottomMargin;

						// Stop at reaching end of client area?
						if (pixelOffset >= viewportSize.Height) {
							// An exact fit, such as a line ending at 300 in a 300 px viewport, is
							// fully visible and kept.
							if (pixelOffset <= viewportSize.Height)
								break;
							if (!includePartiallyVisibleLines) {
								// Remove non-fully visible line
								sizes.RemoveAt(sizes.Count - 1);
								break;
							} else {
								// Make the last line partially visible
								sizes.IsLastLinePartiallyVisible = true;
								break;
							}
						}
					}

					// Update index
					i = layoutGroup.TextRange.EndOffset;

					// Stop at reaching end of client area?
					if (pixelOffset >= viewportSize.Height)
						break;
				}

				// Bail out
				if (pixelOffset >= viewportSize.Height)
					break;

				// Apply invalidations since the last layout passed before doing the next set
				// Don't apply if the cache is off
				if (allowCache)
					this.ApplyInvalidatedRanges();
			}

			// Handle case where first visible line is entirely out of view but the next line
			if ((firstVisibleOffset > 0) && view.SyntaxEditor.IsMultiLine && (!view.SyntaxEditor.IsWordWrapEnabled) && (!view.SyntaxEditor.CanScrollPastDocumentEnd)) {
				// Space left below the last line when the document ends before the viewport fills.
				// The view is moved up to fill it.
				double layoutGroupOverflowHeight = viewportSize.Height - pixelOffset;
				TextViewLineLayout firstLayout = sizes.FirstOrDefault();
				if ((layoutGroupOverflowHeight > 0) && (firstLayout != null)) {
					// Example: hidden delta 12, gap 5 gives a requested delta of 7.
					if (layoutGroupOverflowHeight <= firstVisiblePositionPixelDelta) {
						// Need to move down just a few pixels
						sizes.RequestedFirstVisiblePositionPixelDelta = (firstVisiblePositionPixelDelta - layoutGroupOverflowHeight);
					} else {
						// Need to move to previous line
						if (firstVisiblePositionPixelDelta > 0) {
							layoutGroupOverflowHeight -= firstVisiblePositionPixelDelta;
							sizes.RequestedFirstVisiblePositionPixelDelta = 0;
						}
						// Walks back one line at a time. Each whole line that fits becomes the new
						// first line, and the one that does not fit is shown with a delta hiding
						// its excess. Example: 30 px gap, two 16 px lines: the first fits, leaving
						// 14, and the second gets delta 2.
						firstVisibleOffset = firstLayout.StartOffset;
						while ((layoutGroupOverflowHeight > 0) && (firstVisibleOffset > 0)) {
							firstLayout = this.GetLayout(view, classificationTagAggregator, intraLineSpacerTagAggregator, intraTextSpacerTagAggregator, firstVisibleOffset - 1);
							// Stops when no earlier layout exists or the walk does not move back,
							// so the loop always ends.
							if ((firstLayout == null) || (firstLayout.StartOffset >= firstVisibleOffset))
								break;
							double overflowHeight = (firstLayout.TopMargin + firstLayout.Size.Height + firstLayout.BottomMargin);
							if (layoutGroupOverflowHeight >= overflowHeight) {
								firstVisibleOffset = firstLayout.StartOffset;
								sizes.RequestedFirstVisiblePosition = this.currentSnapshot.OffsetToPosition(firstVisibleOffset);
								layoutGroupOverflowHeight -= overflowHeight;
							} else {
								firstVisibleOffset = firstLayout.StartOffset;
								sizes.RequestedFirstVisiblePosition = this.currentSnapshot.OffsetToPosition(firstVisibleOffset);
								sizes.RequestedFirstVisiblePositionPixelDelta = (overflowHeight - layoutGroupOverflowHeight);
								break;
							}
						}
					}
				}
			}

			return sizes;
		}
		#endregion

		#region SetPendingSnapshot
		/// <summary>
		/// Specifies the text change for which to update.
		/// </summary>
		/// <param name="snapshot">The updated <see cref="ITextSnapshot"/> to apply.</param>
		/// <param name="textChange">The <see cref="ITextChange"/> describing changes made to the snapshot.</param>
		/// <remarks>
		/// This member is not thread-safe.
		/// </remarks>
		public void SetPendingSnapshot(ITextSnapshot snapshot, ITextChange textChange) {
			// Everything is invalidated when there is no current snapshot, no change details, or
			// the document differs.
			if (
				(this.currentSnapshot == null) ||
				(textChange == null) ||
				((this.currentSnapshot != null) && (this.currentSnapshot.Document != snapshot.Document))
			)
				this.InvalidateAllCore();
			else {
				IList<ITextChangeOperation> operations = textChange.Operations;
				// Any replacement operation invalidates everything. Otherwise each operation is
				// queued with its length delta.
				if (textChange.LastTextReplacementOperationIndex != -1)
					this.InvalidateAllCore();
				else {
					foreach (ITextChangeOperation operation in operations)
						this.InvalidateTextRangeCore(new TextRange(operation.StartOffset, operation.DeletionEndOffset), operation.LengthDelta);
				}
			}

			// Set the pending snapshot
			this.pendingSnapshot = snapshot;

			// Request a layout
			EventHandler handler = this.LayoutRequired;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion
		#endregion
	}
}
