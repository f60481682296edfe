// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// a view's selection from its anchor (start) to its caret (end). Setting the start moves
// both and leaves nothing selected; setting the end moves the caret only.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	internal class EditorViewSelection : IEditorViewSelection {
		private readonly EditorView view;
		private TextPosition start = TextPosition.Zero, end = TextPosition.Zero;

		private sealed class State : IEditorViewSelectionState {
			public EditorViewSelection Selection;
			public TextSnapshotRange Range;
			public SelectionModes Mode;
			public TextRangeTrackingModes TrackingModes;

			public void Restore() {
				TextSnapshotRange range = Range.TranslateTo(Selection.view.CurrentSnapshot, TrackingModes);
				Selection.Mode = Mode;
				Selection.SelectRange(range.TextRange);
			}
		}

		public EditorViewSelection(EditorView view) {
			this.view = view;
		}

		public SelectionModes Mode { get; private set; } = SelectionModes.ContinuousStream;

		public TextPosition StartPosition {
			get => start;
			set => Set(value, value);
		}

		public TextPosition EndPosition {
			get => end;
			set => Set(start, value);
		}

		public TextPosition FirstPosition => TextPosition.Min(start, end);
		public TextPosition LastPosition => TextPosition.Max(start, end);

		public int StartOffset {
			get => view.PositionToOffset(start);
			set => StartPosition = view.OffsetToPosition(value);
		}

		public int EndOffset {
			get => view.PositionToOffset(end);
			set => EndPosition = view.OffsetToPosition(value);
		}

		public int FirstOffset => Math.Min(StartOffset, EndOffset);
		public int LastOffset => Math.Max(StartOffset, EndOffset);
		public int Length => LastOffset - FirstOffset;
		public bool IsZeroLength => start == end;
		public TextPositionRange PositionRange => new TextPositionRange(start, end);
		public TextRange TextRange => new TextRange(StartOffset, EndOffset);
		public TextSnapshotRange SnapshotRange => new TextSnapshotRange(view.CurrentSnapshot, TextRange);
		public TextSnapshotOffset EndSnapshotOffset => new TextSnapshotOffset(view.CurrentSnapshot, EndOffset);
		/// <summary>
		/// This stub recomputes the value from the caret's column every time, so moving up or down
		/// through a shorter line loses the column. SyntaxEditor keeps the location across vertical
		/// moves.
		/// </summary>
		public double PreferredHorizontalLocation => view.GetCharacterColumn(end) * view.SyntaxEditor.CharacterWidth;

		public IEditorViewSelectionState CaptureState() => CaptureState(TextRangeTrackingModes.Default);

		public IEditorViewSelectionState CaptureState(TextRangeTrackingModes trackingModes) =>
			new State { Selection = this, Range = SnapshotRange, Mode = Mode, TrackingModes = trackingModes };

		public TextRange[] GetTextRanges() {
			if (Mode != SelectionModes.Block) return new[] { TextRange.NormalizedTextRange };
			var ranges = new List<TextRange>();
			int tabSize = view.SyntaxEditor.Document.TabSize;
			int firstColumn = Math.Min(view.GetCharacterColumn(start), view.GetCharacterColumn(end));
			int lastColumn = Math.Max(view.GetCharacterColumn(start), view.GetCharacterColumn(end));
			for (int line = FirstPosition.Line; line <= LastPosition.Line; line++) {
				ITextSnapshotLine snapshotLine = view.CurrentSnapshot.Lines[line];
				string text = snapshotLine.Text;
				ranges.Add(new TextRange(snapshotLine.StartOffset + ViewLine.CharacterAt(text, firstColumn, tabSize, false), snapshotLine.StartOffset + ViewLine.CharacterAt(text, lastColumn, tabSize, false)));
			}
			return ranges.ToArray();
		}

		public void SelectRange(TextRange textRange) {
			Mode = SelectionModes.ContinuousStream;
			Set(view.OffsetToPosition(textRange.StartOffset), view.OffsetToPosition(textRange.EndOffset));
		}

		public void SelectRange(TextPosition startPosition, TextPosition endPosition) => Set(startPosition, endPosition);

		public void SelectRange(TextPositionRange positionRange, SelectionModes mode, bool scrollToCaret) {
			Mode = mode;
			Set(positionRange.StartPosition, positionRange.EndPosition);
			if (scrollToCaret) view.ScrollToCaret();
		}

		internal void Reset() {
			Mode = SelectionModes.ContinuousStream;
			Set(TextPosition.Zero, TextPosition.Zero);
		}

		/// <summary>Moves the anchor and caret along with a change of the document's text.</summary>
		internal void OnDocumentTextChanged(TextSnapshotChangedEventArgs e) {
			int startOffset = TextDocument.TranslateOffset(e.OldSnapshot, e.OldSnapshot.PositionToOffset(start), e.NewSnapshot, true);
			int endOffset = TextDocument.TranslateOffset(e.OldSnapshot, e.OldSnapshot.PositionToOffset(end), e.NewSnapshot, true);
			Set(e.NewSnapshot.OffsetToPosition(startOffset), e.NewSnapshot.OffsetToPosition(endOffset));
		}

		private void Set(TextPosition startPosition, TextPosition endPosition) {
			if (startPosition == start && endPosition == end) return;
			start = Clamp(startPosition);
			end = Clamp(endPosition);
			view.SyntaxEditor.OnViewSelectionChanged();
		}

		/// <summary>Keeps a position in the document's lines; past a line's end only where virtual space is allowed.</summary>
		private TextPosition Clamp(TextPosition position) {
			ITextSnapshotLineCollection lines = view.CurrentSnapshot.Lines;
			int line = Math.Max(0, Math.Min(lines.Count - 1, position.Line));
			int character = Math.Max(0, position.Character);
			if (Mode != SelectionModes.Block && !view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled) character = Math.Min(character, lines[line].Length);
			return new TextPosition(line, character);
		}
	}
}
