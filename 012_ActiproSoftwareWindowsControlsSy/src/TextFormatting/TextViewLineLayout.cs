// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
// It reads its measures from the formatted TextLine it is given; without one it is an empty line
// of the minimum height.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {

	/// <summary>
	/// Represents the layout of one view line: a formatted text line of a layout group.
	/// </summary>
	internal class TextViewLineLayout : ITextRangeProvider, IDisposable {

		/// <summary>
		/// A visual of the line, placed at the line's vertical location in the text area.
		/// </summary>
		internal sealed class LineVisual : DrawingVisual {
			public double Y {
				get { return Offset.Y; }
				// Setting Y replaces the whole offset, so X is always 0.
				set { Offset = new Vector(0, value); }
			}
		}

		private readonly IList<TextControlChar> controlChars;
		private readonly IList<TagSnapshotRange<IIntraLineSpacerTag>> intraLineSpacerTagRanges;
		private readonly double minHeight;
		private TextLine textLine;

		internal TextViewLineLayout(int wordWrapIndex, int startOffset, int textSourceStartIndex, bool hasHardLineBreak, double minHeight, TextLine textLine, IEnumerable<ISequencedRun> backgroundSequencedStyleRuns, IList<TextControlChar> controlChars, IList<TagSnapshotRange<IIntraLineSpacerTag>> intraLineSpacerTagRanges) {
			this.WordWrapIndex = wordWrapIndex;
			this.StartOffset = startOffset;
			this.HasHardLineBreak = hasHardLineBreak;
			this.minHeight = minHeight;
			this.textLine = textLine;
			// Null lists become empty arrays, so no lookup needs a null check.
			this.controlChars = controlChars ?? new TextControlChar[0];
			this.intraLineSpacerTagRanges = intraLineSpacerTagRanges ?? new TagSnapshotRange<IIntraLineSpacerTag>[0];
			// The range spans textLine.Length source characters, or is empty when there is no text
			// line.
			this.TextSourceCharacterRange = new Range(textSourceStartIndex, textSourceStartIndex + (textLine != null ? textLine.Length : 0));
			if (textLine != null) {
				this.VisualForeground = new LineVisual();
				using (DrawingContext drawingContext = this.VisualForeground.RenderOpen())
					textLine.Draw(drawingContext, new Point(0, 0), InvertAxes.None);
			}
		}

		/// <summary>
		/// Without a text line the baseline is 80% of the minimum height, e.g. 20 gives 16.
		/// </summary>
		public double Baseline { get { return textLine != null ? textLine.Baseline : minHeight * 0.8; } }
		/// <summary>
		/// Transform must be set before either margin is read. The largest spacer tag margin is
		/// added to it, or 0 when there are no tags.
		/// </summary>
		public double BottomMargin { get { return this.Transform.BottomMargin + this.intraLineSpacerTagRanges.Select(t => t.Tag.BottomMargin).DefaultIfEmpty(0).Max(); } }
		public int EndOffset { get { return this.TextSourceCharacterIndexToOffset(this.TextSourceCharacterRange.Max); } }
		public bool HasHardLineBreak { get; private set; }
		/// <summary>
		/// The height never drops below minHeight, and the width includes trailing whitespace.
		/// </summary>
		public Size Size { get { return new Size(textLine != null ? textLine.WidthIncludingTrailingWhitespace : 0, Math.Max(minHeight, textLine != null ? textLine.Height : 0)); } }
		public int StartOffset { get; private set; }
		public Range TextSourceCharacterRange { get; private set; }
		public TextRange TextRange { get { return new TextRange(this.StartOffset, this.EndOffset); } }
		public double TopMargin { get { return this.Transform.TopMargin + this.intraLineSpacerTagRanges.Select(t => t.Tag.TopMargin).DefaultIfEmpty(0).Max(); } }
		public TextViewLineTransform Transform { get; set; }
		public LineVisual VisualBackground { get; private set; }
		public LineVisual VisualForeground { get; private set; }
		public int WordWrapIndex { get; private set; }

		/// <summary>Gets the number of characters that a control character at the line start hides.</summary>
		public int HiddenLineStartCharacterCount {
			get {
				// Only a control character at the very start of the range counts.
				TextControlChar controlChar = this.controlChars.FirstOrDefault(c => c.TextSourceCharacterIndex == this.TextSourceCharacterRange.Min);
				return (controlChar != null ? controlChar.CharacterCount : 0);
			}
		}

		private double Y { get { return (this.VisualForeground != null ? this.VisualForeground.Y : 0); } }

		public void ApplyTextRangeDelta(int delta) {
			// Only StartOffset moves; EndOffset and TextRange are derived from it and follow.
			this.StartOffset += delta;
		}

		public void Dispose() {
			// A second Dispose does nothing. Afterwards the measures fall back to those of a line
			// without text.
			if (textLine != null) {
				textLine.Dispose();
				textLine = null;
			}
		}

		public Rect GetBounds() {
			return new Rect(new Point(0, this.Y), this.Size);
		}

		private double GetDistance(int textSourceCharacterIndex) {
			return (textLine != null ? textLine.GetDistanceFromCharacterHit(new CharacterHit(textSourceCharacterIndex, 0)) : 0);
		}

		public TextBounds GetCharacterBounds(ITextView view, int offset, int additionalCharacterCount) {
			double spaceWidth = view.SyntaxEditor.RenderingCache[view].DefaultTextRunProperties.SpaceSize.Width;
			int index = this.OffsetToTextSourceCharacterIndex(offset);
			// Additional characters are virtual spaces past the index, e.g. 3 spaces of width 7
			// add 21.
			double x = this.GetDistance(index) + additionalCharacterCount * spaceWidth;
			// At the end of the line, or in virtual space, the width is one space.
			double width = (index < this.TextSourceCharacterRange.Max && additionalCharacterCount == 0 ? this.GetDistance(index + 1) - this.GetDistance(index) : spaceWidth);
			return new TextBounds(x, this.Y, width, this.Size.Height);
		}

		public IEnumerable<TagSnapshotRange<TTag>> GetIntraLineSpacerTags<TTag>() where TTag : IIntraLineSpacerTag {
			return this.intraLineSpacerTagRanges.Where(t => t.Tag is TTag).Select(t => new TagSnapshotRange<TTag>(t.SnapshotRange, (TTag)(object)t.Tag));
		}

		public TextBounds GetIntraTextSpacerBounds(object tagKey) {
			TextControlChar controlChar = this.controlChars.FirstOrDefault(c => (c.IntraTextSpacerTagRange != null) && Equals(c.IntraTextSpacerTagRange.Tag.Key, tagKey));
			if (controlChar == null)
				return new TextBounds(0, this.Y, 0, 0) { IsYValid = false };
			double x = this.GetDistance(controlChar.TextSourceCharacterIndex);
			return new TextBounds(x, this.Y, this.GetDistance(controlChar.TextSourceCharacterIndex + 1) - x, this.Size.Height);
		}

		public TagSnapshotRange<IIntraTextSpacerTag> GetIntraTextSpacerTag(int textSourceCharacterIndex) {
			TextControlChar controlChar = this.controlChars.FirstOrDefault(c => c.TextSourceCharacterIndex == textSourceCharacterIndex);
			return (controlChar != null ? controlChar.IntraTextSpacerTagRange : null);
		}

		public IEnumerable<TagSnapshotRange<TTag>> GetIntraTextSpacerTags<TTag>() where TTag : IIntraTextSpacerTag {
			return this.controlChars.Where(c => this.TextSourceCharacterRange.Contains(c.TextSourceCharacterIndex) && (c.IntraTextSpacerTagRange != null) && (c.IntraTextSpacerTagRange.Tag is TTag))
				.Select(c => new TagSnapshotRange<TTag>(c.IntraTextSpacerTagRange.SnapshotRange, (TTag)(object)c.IntraTextSpacerTagRange.Tag));
		}

		public IList<TextBounds> GetTextBounds(ITextView view, TextRange textRange, int startAdditionalCharacterCount, int endAdditionalCharacterCount) {
			TextBounds start = this.GetCharacterBounds(view, textRange.FirstOffset, startAdditionalCharacterCount);
			TextBounds end = this.GetCharacterBounds(view, textRange.LastOffset, endAdditionalCharacterCount);
			// This is a single rectangle; its width is clamped to 0 when the end lies before the
			// start.
			return new List<TextBounds> { new TextBounds(start.X, this.Y, Math.Max(0, end.X - start.X), this.Size.Height) };
		}

		public int LocationToCharacterIndex(IEditorView view, double x, LocationToPositionAlgorithm algorithm) {
			if (textLine == null)
				return 0;
			CharacterHit hit = textLine.GetCharacterHitFromDistance(x);
			// BestFit adds the trailing length, so a hit past a glyph's middle goes to the next
			// character.
			int index = hit.FirstCharacterIndex + (algorithm == LocationToPositionAlgorithm.BestFit ? hit.TrailingLength : 0);
			// The index is clamped to the line. With a hard break the break itself is excluded,
			// e.g. a length of 11 allows at most 10.
			return Math.Max(0, Math.Min(this.TextSourceCharacterRange.Length - (this.HasHardLineBreak ? 1 : 0), index - this.TextSourceCharacterRange.Min));
		}

		public int LocationToOffset(IEditorView view, double x, LocationToPositionAlgorithm algorithm) {
			return this.TextSourceCharacterIndexToOffset(this.TextSourceCharacterRange.Min + this.LocationToCharacterIndex(view, x, algorithm));
		}

		public TextPosition LocationToPosition(IEditorView view, double x, LocationToPositionAlgorithm algorithm, bool forceVirtualSpace) {
			TextPosition position = view.OffsetToPosition(this.LocationToOffset(view, x, algorithm));
			double beyond = x - this.Size.Width;
			if ((beyond > 0) && (forceVirtualSpace || view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled)) {
				// The space width is at least 1, so the division below never divides by zero.
				double spaceWidth = Math.Max(1, view.SyntaxEditor.RenderingCache[view].DefaultTextRunProperties.SpaceSize.Width);
				// Example: 20 px beyond the line with a space width of 7 adds round(2.86) = 3
				// characters.
				position = new TextPosition(position.Line, position.Character + (int)Math.Round(beyond / spaceWidth));
			}
			return position;
		}

		/// <summary>Maps a text source index to a document offset: a control character stands for CharacterCount document characters.</summary>
		public int TextSourceCharacterIndexToOffset(int textSourceCharacterIndex) {
			// Each control character before the index within the range adds its CharacterDelta.
			// Example: StartOffset 100, index Min + 5 and one earlier control character with delta
			// 3 give 108.
			int offset = this.StartOffset + (textSourceCharacterIndex - this.TextSourceCharacterRange.Min);
			foreach (TextControlChar controlChar in this.controlChars)
				if ((controlChar.TextSourceCharacterIndex >= this.TextSourceCharacterRange.Min) && (controlChar.TextSourceCharacterIndex < textSourceCharacterIndex))
					offset += controlChar.CharacterDelta;
			return offset;
		}

		public int OffsetToTextSourceCharacterIndex(int offset) {
			int index = this.TextSourceCharacterRange.Min;
			// The result is the last index whose following index still maps to an offset at or
			// before the given one, so offsets hidden by a control character map to that
			// character. It is capped at Max.
			while ((index < this.TextSourceCharacterRange.Max) && (this.TextSourceCharacterIndexToOffset(index + 1) <= offset))
				index++;
			return index;
		}

		public override string ToString() {
			return "TextViewLineLayout[" + this.TextRange + "]";
		}
	}
}
