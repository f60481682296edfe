using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {

	// Represents a cache of TextViewLineLayoutGroup instances.
	internal class TextViewLineLayoutGroupCache {

		#region Fields
		/// <summary>
		/// Kept sorted by offset with no two groups overlapping. BinarySearch, the insertion in
		/// GetLayoutGroupCore and the stop rule in InvalidateTextRangeCore all depend on this.
		/// </summary>
		private List<TextViewLineLayoutGroup> list = new List<TextViewLineLayoutGroup>();
		#endregion

		#region Constructor
		#endregion

		#region Properties

		#region Count
		public int Count {
			get { return this.list.Count; }
		}
		#endregion

		#endregion

		#region Methods

		#region BinarySearch
		/// <summary>
		/// Uses a binary search algorithm to locate a specific element in the sorted list.
		/// </summary>
		/// <param name="value">The <see cref="Int32"/> value to locate.</param>
		/// <returns>The zero-based index of value, if value is found; otherwise, a negative number that is the bitwise complement of the index of the next element in the list.</returns>
		/// <remarks>
		/// The method used is equivalent to the native <c>System.Array.BinarySearch</c> method.
		/// </remarks>
		private int BinarySearch(int value) {
			// The search matches ranges, not single values: it returns an index when that group's
			// range contains the value. Otherwise it returns the complement of the first group
			// that ends after the value. Example: with groups spanning 0–10 and 20–30, value 15
			// gives ~1 and value 35 gives ~2.
			int lIndex = 0;
			int uIndex = this.list.Count - 1;
			while (lIndex <= uIndex) {
				// The shift halves the sum. Both indices are below the list count, so the sum
				// cannot overflow.
				int index = (lIndex + uIndex) >> 1;
				if (this.list[index].TextRange.Contains(value))
					return index;
				else if (this.list[index].TextRange.EndOffset > value)
					uIndex = index - 1;
				else
					lIndex = index + 1;
			}
			if (uIndex >= 0) {
				if (this.list[uIndex].TextRange.EndOffset > value)
					return ~uIndex;
				else
					return ~(uIndex + 1);
			}
			// Reached only when the list is empty or the value lies before the first group; -1 is
			// ~0.
			return -1;
		}
		#endregion

		#region Clear
		/// <summary>
		/// Clears the contents of the cache.
		/// </summary>
		public void Clear() {
			this.list.Clear();
		}
		#endregion

		#region GetLayoutGroup
		/// <summary>
		/// Gets the layout group that contains the specified offset.
		/// </summary>
		/// <param name="view">The parent <see cref="ITextView"/>.</param>
		/// <param name="classificationTagAggregator">The current <see cref="IClassificationTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraLineSpacerTagAggregator">The current <see cref="IIntraLineSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraTextSpacerTagAggregator">The current <see cref="IIntraTextSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="offset">The exact offset to retrieve.</param>
		/// <returns>
		///		A <see cref="TextViewLineLayoutGroup"/> instance representing the formatted text information, or <see langword="null"/> if it cannot be determined.
		/// </returns>
		public TextViewLineLayoutGroup GetLayoutGroup(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraLineSpacerTag> intraLineSpacerTagAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagAggregator, int offset) {
			// A zero height clamps the line count to 1, so at most one range comes back, possibly
			// widened by collapsed regions.
			IList<TextRange> textRanges = this.GetLayoutGroupTextRanges(view, offset, 0, 0);
			if (textRanges.Count == 1)
				return this.GetLayoutGroupCore(view, classificationTagAggregator, intraLineSpacerTagAggregator, intraTextSpacerTagAggregator, textRanges[0], view.TransformToTextArea(view.TextAreaViewportBounds).Width);

			// No range is produced when the offset's line is past the snapshot's last line.
			return null;
		}
		#endregion

		#region GetLayoutGroups
		/// <summary>
		/// Gets the collection of layout groups that are within the specified range.
		/// </summary>
		/// <param name="view">The parent <see cref="ITextView"/>.</param>
		/// <param name="classificationTagAggregator">The current <see cref="IClassificationTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraLineSpacerTagAggregator">The current <see cref="IIntraLineSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraTextSpacerTagAggregator">The current <see cref="IIntraTextSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="startOffset">The start offset within the document for which to start acquiring layout groups.</param>
		/// <param name="viewportWidth">The maximum width a layout group is allowed to occupy.</param>
		/// <param name="viewHeightRemaining">The remaining height in the text view fror layout groups to occupy.</param>
		/// <param name="estimatedLineHeight">The estimated height of a view line.</param>
		/// <param name="allowCache">Determines if the cache can be used.</param>
		/// <returns>
		///		A <see cref="IList{T}"/> representing the formatted text information.
		/// </returns>
		/// <remarks>
		/// This member is thread-safe.
		/// </remarks>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
			Justification = "The layout group container is disposed by the caller.")]
		public IList<TextViewLineLayoutGroup> GetLayoutGroups(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraLineSpacerTag> intraLineSpacerTagAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagAggregator, int startOffset, double viewportWidth, double viewHeightRemaining, double estimatedLineHeight, bool allowCache) {
			// Cached groups here are shared with the cache. Uncached groups are new, and the
			// caller disposes them.
			List<TextViewLineLayoutGroup> resultList = new List<TextViewLineLayoutGroup>();
			IList<TextRange> textRanges = this.GetLayoutGroupTextRanges(view, startOffset, viewHeightRemaining, estimatedLineHeight);
			if (textRanges.Count > 0) {
				// Add to the result
				foreach (TextRange textRange in textRanges) {
					// With allowCache false, every group is newly created and never inserted, so
					// the cache stays unchanged.
					if (allowCache)
						resultList.Add(this.GetLayoutGroupCore(view, classificationTagAggregator, intraLineSpacerTagAggregator, intraTextSpacerTagAggregator, textRange, viewportWidth));
					else
						resultList.Add(TextViewLineLayoutGroupFactory.CreateLayoutGroup(view, classificationTagAggregator, intraLineSpacerTagAggregator, intraTextSpacerTagAggregator, textRange, viewportWidth));
				}
			}
			return resultList;
		}
		#endregion

		#region GetLayoutGroupCore
		/// <summary>
		/// Gets the layout group for the specified offset as a result of the <see cref="BinarySearch"/> method.
		/// </summary>
		/// <param name="view">The parent <see cref="ITextView"/>.</param>
		/// <param name="classificationTagAggregator">The current <see cref="IClassificationTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraLineSpacerTagAggregator">The current <see cref="IIntraLineSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="intraTextSpacerTagAggregator">The current <see cref="IIntraTextSpacerTag"/> <see cref="ITagAggregator{T}"/>.</param>
		/// <param name="textRange">The <see cref="TextRange"/> for which to retrieve the layout group.</param>
		/// <param name="viewportWidth">The maximum width a layout group is allowed to occupy.</param>
		/// <returns>
		///		A <see cref="TextViewLineLayoutGroup"/> instance representing the formatted text information, or <see langword="null"/> if it cannot be determined.
		/// </returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", 
			Justification = "The layout group container is disposed by the caller.")]
		private TextViewLineLayoutGroup GetLayoutGroupCore(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraLineSpacerTag> intraLineSpacerTagAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagAggregator, TextRange textRange, double viewportWidth) {
			// Lookup uses only the start offset. A cached group containing it is reused even if
			// its end differs from textRange.
			int offset = textRange.StartOffset;

			TextViewLineLayoutGroup resultLayoutGroup = null;
			// Do a binary search to find index in list to check
			int index = this.BinarySearch(offset);
			// The complemented index is the first group ending after offset. It is still tested
			// for containment because offset may sit in a gap before that group.
			if (index < 0)
				index = ~index;
			if ((index >= 0) && (index < this.list.Count)) {
				// Check it
				if (this.list[index].TextRange.Contains(offset))
					resultLayoutGroup = this.list[index];
			}

			if (resultLayoutGroup == null) {
				// A new group's range may start earlier than offset. The insertion index is
				// re-derived below so the list stays sorted.
				resultLayoutGroup = TextViewLineLayoutGroupFactory.CreateLayoutGroup(view, classificationTagAggregator, intraLineSpacerTagAggregator, intraTextSpacerTagAggregator, textRange, viewportWidth);

				bool alreadyCached = false;

				// Account for difference introduced by word wrap
				if (resultLayoutGroup.TextRange.StartOffset != offset) {
					offset = resultLayoutGroup.TextRange.StartOffset;
					// Search within the list to adjust index
					if ((index < this.list.Count) && (offset >= this.list[index].TextRange.EndOffset)) {
						// Search after
						for (int cacheIndex = index + 1; cacheIndex < this.list.Count; cacheIndex++) {
							// Moves forward past every group that starts at or before the new
							// start.
							if (offset < this.list[cacheIndex].TextRange.StartOffset)
								break;
							index = cacheIndex;
						}
					} else {
						// Search before
						for (int cacheIndex = index - 1; cacheIndex >= 0; cacheIndex--) {
							// Moves back past every group that ends after the new start.
							if (offset >= this.list[cacheIndex].TextRange.EndOffset)
								break;
							index = cacheIndex;
						}
					}
				}

				// Commit it to the cache
				if (!alreadyCached)
					this.list.Insert(index, resultLayoutGroup);

				// Check for overlap with layout groups above
				offset = resultLayoutGroup.TextRange.EndOffset;
				// Later cached groups that start inside the new group's range are removed so no
				// two groups overlap. Removal stops at the first group starting at or after the
				// new end.
				index++;
				while (index < this.list.Count) {
					if (this.list[index].TextRange.StartOffset < offset)
						this.list.RemoveAt(index);
					else
						break;
				}
			}

			return resultLayoutGroup;
		}

		#region GetLayoutGroupTextRanges
		/// <summary>
		/// Gets a list of text ranges to display.
		/// </summary>
		/// <param name="view">The parent <see cref="ITextView"/>.</param>
		/// <param name="startOffset">The start offset within the document for which to start acquiring text ranges.</param>
		/// <param name="viewHeightRemaining">The remaining height in the text view fror layout groups to occupy.</param>
		/// <param name="estimatedLineHeight">The estimated height of a view line.</param>
		/// <returns>
		///		A <see cref="IList{T}"/> representing the formatted text information.
		/// </returns>
		private IList<TextRange> GetLayoutGroupTextRanges(ITextView view, int startOffset, double viewHeightRemaining, double estimatedLineHeight) {
			List<TextRange> resultList = new List<TextRange>();
			// Word wrap allows one line per call. Otherwise the count is the lines expected to
			// fill the remaining height, at least 1. Example: 400 px remaining at 16 px per line
			// gives 25. A negative height counts as 0, and an estimate below 1 counts as 1, which
			// avoids dividing by zero.
			int textLineCount = view.SyntaxEditor.IsWordWrapEnabled ? 1 : Math.Max(1, (int)(Math.Max(0d, viewHeightRemaining) / Math.Max(1d, estimatedLineHeight)));
			TextViewLineLayoutGroup lastLayoutGroup = null;

			// Check for existing layout that we should chomp to
			if (textLineCount > 1) {

				// Do a binary search to find index in list to start chomping at
				int chompIndex = this.BinarySearch(startOffset);
				if (chompIndex < 0)
					chompIndex = ~chompIndex;
				// This is the first cached group at or after startOffset. Generation stops when a
				// range reaches its start, so the cached group is reused rather than rebuilt.
				if (chompIndex < this.list.Count)
					lastLayoutGroup = this.list[chompIndex];
			}

			ICollapsedRegionManager collapsedRegionManager = view.CollapsedRegionManager;
			TextPosition startTextPosition = view.OffsetToPosition(startOffset);
			int textLineIndex = startTextPosition.Line;
			ITextSnapshotLineCollection textLines = view.CurrentSnapshot.Lines;
			// Each pass uses one from the count even when collapsed regions merge several lines
			// into one range. The early stop below adds 1 to the end to match the end-of-line slot
			// held by every group range.
			while ((textLineCount-- > 0) && (textLineIndex < textLines.Count)) {
				TextRange textRange = textLines.GetLineTextRange(textLineIndex++);

				// Recalculate for collapsed regions
				if (collapsedRegionManager != null) {
					ITextSnapshot currentSnapshot = view.CurrentSnapshot;

					// Handle touching collapsed regions
					TextSnapshotRange snapshotRange;
					// A collapsed region ending just before the line pulls the start back to the
					// line where that region begins. This repeats because that line may follow
					// another collapsed region. Offset 0 has nothing before it.
					while (textRange.StartOffset > 0) {
						snapshotRange = collapsedRegionManager.GetCollapsedRange(new TextSnapshotOffset(currentSnapshot, textRange.StartOffset - 1));
						if (snapshotRange.IsDeleted)
							break;
						textRange = new TextRange(textLines.GetLineTextRange(textLines.IndexOf(snapshotRange.StartOffset)).StartOffset, textRange.EndOffset);
					}
					// Extends the end through following collapsed regions and moves textLineIndex
					// past the hidden lines so they are not laid out again.
					while (textRange.EndOffset < currentSnapshot.Length) {
						snapshotRange = collapsedRegionManager.GetCollapsedRange(new TextSnapshotOffset(currentSnapshot, textRange.EndOffset));
						if (snapshotRange.IsDeleted)
							break;
						textLineIndex = textLines.IndexOf(snapshotRange.EndOffset);
						textRange = new TextRange(textRange.StartOffset, textLines.GetLineTextRange(textLineIndex).EndOffset);
						textLineIndex++;
					}
				}

				// Commit the line range
				resultList.Add(textRange);

				// Should we stop generating layout groups?
				if ((lastLayoutGroup != null) && ((textRange.EndOffset + 1) >= lastLayoutGroup.TextRange.StartOffset))
					break;
			}

			return resultList;
		}
		#endregion

		#endregion

		#region InvalidateTextRange
		/// <summary>
		/// Invalidates the specified <see cref="TextRange"/>.
		/// </summary>
		/// <param name="textRange">The <see cref="TextRange"/> to invalidate.</param>
		/// <param name="delta">The change in length of <paramref name="textRange"/>.</param>
		public void InvalidateTextRange(TextRange textRange, int delta) {
			// Do a binary search to find index to start clearing the cache at
			int cacheIndex = this.BinarySearch(textRange.FirstOffset);
			if (cacheIndex < 0)
				cacheIndex = ~cacheIndex;
			if (cacheIndex >= 0)
				this.InvalidateTextRangeCore(textRange, cacheIndex);

			// Update everything above with new offsets
			if (delta != 0) {
				// After overlapping groups are removed, cacheIndex points at the first group past
				// the change, so every group from there on shifts. Example: inserting 5 characters
				// moves a group at 100–120 to 105–125.
				for (; cacheIndex < this.list.Count; cacheIndex++)
					this.list[cacheIndex].ApplyTextRangeDelta(delta);
			}
		}
		#endregion

		#region InvalidateTextRangeCore
		/// <summary>
		/// Invalidates the specified <see cref="TextRange"/>.
		/// </summary>
		/// <param name="textRange">The <see cref="TextRange"/> to invalidate.</param>
		/// <param name="cacheIndex">The first known cache index.</param>
		private void InvalidateTextRangeCore(TextRange textRange, int cacheIndex) {
			// Only consecutive overlapping groups are removed. Sorted order means none further on
			// can overlap once one does not.
			while (cacheIndex < this.list.Count) {
				if (this.list[cacheIndex].TextRange.OverlapsWith(textRange))
					this.list.RemoveAt(cacheIndex);
				else
					break;
			}
		}
		#endregion

		#region Prune
		/// <summary>
		/// Prunes the cache based on its current state.
		/// </summary>
		/// <param name="editor">The <see cref="SyntaxEditor"/> instance.</param>
		public void Prune(SyntaxEditor editor) {
			// All or nothing: once the limit is exceeded the whole cache is dropped rather than
			// trimmed.
			if (this.list.Count > editor.CachedLinesMaximum)
				this.Clear();
		}
		#endregion

		#endregion

	}
}
