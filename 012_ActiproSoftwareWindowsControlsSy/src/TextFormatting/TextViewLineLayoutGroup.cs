using System;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {

	/// <summary>
	/// Represents a group of contiguous text view lines whose layout is generated at the same time.
	/// </summary>
	internal class TextViewLineLayoutGroup : DisposableObject, ITextRangeProvider {

		#region Fields
		/// <summary>
		/// Ends one past the last line. Cache lookups and the +1 stop test in
		/// GetLayoutGroupTextRanges rely on this.
		/// </summary>
		private TextRange textRange;
		private TextViewLineLayoutCollection items = new TextViewLineLayoutCollection();
		#endregion

		#region Constructor

		#region TextViewLayout
		/// <summary>
		/// Initializes a new instance of the <see cref="TextViewLineLayoutGroup"/> class.
		/// </summary>
		internal TextViewLineLayoutGroup(double fontSize, double minHeight, TextRange textRange, IList<TextLine> textLines, IEnumerable<ISequencedRun> backgroundSequencedStyleRuns, IList<TextControlChar> layoutGroupControlChars, IList<TagSnapshotRange<IIntraLineSpacerTag>> intraLineSpacerTagRanges) {
			// The +1 allows space for the end of line character
			this.textRange = new TextRange(textRange.StartOffset, textRange.EndOffset + 1);

			// Document offsets and TextFormatter source indices advance separately, because one
			// source character may stand for several document characters.
			int lineOffset = textRange.StartOffset;
			int lineSourceOffset = 0;

			for(int i = 0; i < textLines.Count; i++) {
				// Only the final line gets the last-line flag.
				TextViewLineLayout viewLine = new TextViewLineLayout(i, lineOffset, lineSourceOffset, (i == textLines.Count - 1), minHeight, textLines[i], backgroundSequencedStyleRuns, layoutGroupControlChars, intraLineSpacerTagRanges);
				this.items.Add(viewLine);
				lineOffset += viewLine.TextRange.Length;
				lineSourceOffset += viewLine.TextSourceCharacterRange.Length;
			}

			// Add an empty line?
			if (textLines.Count == 0) {
				// A group with no formatted lines still gets one line, so GetLayout always has an
				// item.
				TextViewLineLayout viewLine = new TextViewLineLayout(0, lineOffset, lineSourceOffset, true, minHeight, null, backgroundSequencedStyleRuns, layoutGroupControlChars, intraLineSpacerTagRanges);
				this.items.Add(viewLine);
			}

			this.ApplyTransforms(fontSize);
		}
		#endregion

		#endregion

		#region Properties

		#region Items
		public IList<TextViewLineLayout> Items {
			get { return this.items; }
		}
		#endregion

		#region TextRange
		public TextRange TextRange {
			get { return this.textRange; }
		}
		#endregion

		#endregion

		#region Methods

		#region ApplyTextRangeDelta
		/// <summary>
		/// Applies a delta to the layout group range.
		/// </summary>
		/// <param name="delta">The delta.</param>
		public void ApplyTextRangeDelta(int delta) {
			// Shifts the group and all its lines together. It is used only for groups lying wholly
			// after an edit.
			this.textRange = new TextRange(this.textRange.StartOffset + delta, this.textRange.EndOffset + delta);
			foreach (TextViewLineLayout viewLine in this.items) {
				viewLine.ApplyTextRangeDelta(delta);
			}
		}
		#endregion

		#region ApplyTransforms
		private void ApplyTransforms(double fontSize) {
			// Create the transform
			ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation.TextViewLineTransform transform = new ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation.TextViewLineTransform(fontSize > 12 ? 0 : 1, .5);

			foreach (TextViewLineLayout viewLine in this.items) {
				viewLine.Transform = transform;
			}
		}
		#endregion

		#region BinarySearchTextRangeProviderCollection
		/// <summary>
		/// Same range-based search as the cache's, over line layouts.
		/// </summary>
		private static int BinarySearchTextRangeProviderCollection(IIndexedTextRangeProviderCollection list, int value) {
			int lIndex = 0;
			int uIndex = list.GetCount() - 1;
			while (lIndex <= uIndex) {
				int index = (lIndex + uIndex) >> 1;
				if (list.GetItem(index).TextRange.Contains(value))
					return index;
				else if (list.GetItem(index).TextRange.EndOffset > value)
					uIndex = index - 1;
				else
					lIndex = index + 1;
			}
			if (uIndex >= 0) {
				if (list.GetItem(uIndex).TextRange.EndOffset > value)
					return ~uIndex;
				else
					return ~(uIndex + 1);
			}
			return -1;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Releases used resources.
		/// </summary>
		/// <param name="disposing">Determines if dispose was called explicitly.</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Dispose of all TextLines
				foreach (TextViewLineLayout viewLineLayout in this.items) {
					viewLineLayout.Dispose();
				}
				this.items.Clear();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region GetLayout
		/// <summary>
		/// Gets the <see cref="TextViewLineLayout"/> that contains the specified offset.
		/// </summary>
		/// <param name="offset">The offset.</param>
		/// <returns>
		///		A <see cref="TextViewLineLayout"/> instance that contains the specified offset.
		/// </returns>
		public TextViewLineLayout GetLayout(int offset) {
			int lineIndex = 0;
			// Binary search is used only above 15 lines. Either way a forward scan confirms the
			// match from the start index.
			if (this.items.Count > 15) {
				// Use a binary search to quickly find the line
				lineIndex = BinarySearchTextRangeProviderCollection(this.items, offset);
				if (lineIndex < 0)
					lineIndex = ~lineIndex;
			}
			for (int i = lineIndex; i < this.items.Count; i++) {
				TextViewLineLayout viewLine = this.items[i];
				// A zero-length line is matched by its start, so an empty line is still found at
				// its own offset.
				if (
					viewLine.TextRange.Contains(offset) ||
					(
						viewLine.TextRange.IsZeroLength &&
						(viewLine.TextRange.StartOffset == offset)
					)
				)
					return viewLine;
			}

			// An offset past every line resolves to the last line.
			if (this.items != null)
				return this.items[this.items.Count - 1];
			else
				throw new ArgumentOutOfRangeException("offset");
		}
		#endregion

		#region ToString
		/// <summary>
		/// Returns a <see cref="String"/> that represents this instance.
		/// </summary>
		/// <returns>
		///		A <see cref="String"/> that represents this instance.
		/// </returns>
		public override string ToString() {
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "TextViewLineLayoutGroup[{0}]", this.textRange);
		}
		#endregion

		#endregion

	}
}
