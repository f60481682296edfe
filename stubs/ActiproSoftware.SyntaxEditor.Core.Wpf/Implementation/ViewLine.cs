// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// a view line that is one whole document line. Its bounds follow from the line's place
// below the view's first visible line, the editor's line height and character width.
using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Undo;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	internal class ViewLine : IEditorViewLine {
		private readonly EditorView view;
		private readonly ITextSnapshotLine line;

		public ViewLine(EditorView view, int lineIndex) {
			this.view = view;
			line = view.CurrentSnapshot.Lines[lineIndex];
		}

		/// <summary>The column of a character, counting tabs to the next tab stop.</summary>
		internal static int Column(string text, int characterIndex, int tabSize) {
			int column = 0;
			for (int i = 0; i < characterIndex; i++)
				column = i < text.Length && text[i] == '\t' ? (column / Math.Max(1, tabSize) + 1) * Math.Max(1, tabSize) : column + 1;
			return column;
		}

		/// <summary>The character at a column; past the text's end it counts on in virtual space if allowed.</summary>
		internal static int CharacterAt(string text, double column, int tabSize, bool allowVirtual) {
			for (int i = 0; i < text.Length; i++) {
				int left = Column(text, i, tabSize), right = Column(text, i + 1, tabSize);
				if (column < (left + right) / 2.0) return i;
			}
			int past = (int)Math.Round(column - Column(text, text.Length, tabSize));
			return text.Length + (allowVirtual ? Math.Max(0, past) : 0);
		}

		private int TabSize => view.SyntaxEditor.Document.TabSize;
		private double CharacterWidth => view.SyntaxEditor.CharacterWidth;
		private double X(int characterIndex) => Column(line.Text, characterIndex, TabSize) * CharacterWidth - view.FirstVisibleX;

		public double Baseline => Math.Round(view.SyntaxEditor.FontSize * view.SyntaxEditor.FontFamily.Baseline);
		public double TopMargin => 0;
		public double BottomMargin => 0;
		public Size Size => new Size(Column(line.Text, line.Length, TabSize) * CharacterWidth, view.SyntaxEditor.LineHeight);
		public Rect Bounds => new Rect(new Point(-view.FirstVisibleX, (line.Index - view.FirstVisiblePosition.Line) * Size.Height - view.FirstVisiblePositionPixelDelta), Size);
		public int CharacterCount => line.Length;
		public int DisplayLineNumber => line.Index + 1;
		public int StartOffset => line.StartOffset;
		public int EndOffset => line.EndOffset;
		public int EndOffsetIncludingLineTerminator => line.EndOffsetIncludingLineTerminator;
		public TextPosition StartPosition => line.StartPosition;
		public TextPosition EndPosition => line.EndPosition;
		public TextPositionRange PositionRange => new TextPositionRange(StartPosition, EndPosition);
		public int FirstNonWhitespaceCharacterIndex {
			get {
				string text = line.Text;
				int i = 0;
				while (i < text.Length && (text[i] == ' ' || text[i] == '\t')) i++;
				return i;
			}
		}
		public int FirstNonWhitespaceOffset => StartOffset + FirstNonWhitespaceCharacterIndex;
		public bool HasHardLineBreak => !line.IsLastLine;
		public bool IsLastLine => line.IsLastLine;
		public bool IsVirtualLine => false;
		public SavePointChangeType SavePointChangeType => view.SyntaxEditor.Document.UndoHistory.GetChangeTypeForLineRange(line.Index, line.Index);
		public TextSnapshotRange SnapshotRange => new TextSnapshotRange(line.Snapshot, TextRange);
		public TextSnapshotRange SnapshotRangeIncludingLineTerminator => new TextSnapshotRange(line.Snapshot, TextRangeIncludingLineTerminator);
		public TextRange TextRange => line.TextRange;
		public TextRange TextRangeIncludingLineTerminator => new TextRange(StartOffset, EndOffsetIncludingLineTerminator);
		public double TranslationY => 0;
		/// <summary>
		/// Always 0 in this stub, since each view line here is one whole document line. In
		/// SyntaxEditor, a word-wrapped document line spans several view lines, and each one after
		/// the first has a higher wrap index.
		/// </summary>
		public int WordWrapIndex => 0;
		public IEditorViewLine NextLine => view.GetViewLine(this, 1);
		public IEditorViewLine PreviousLine => view.GetViewLine(this, -1);

		public TextViewLineVisibility Visibility {
			get {
				Rect bounds = Bounds;
				if (bounds.Bottom <= 0 || bounds.Top >= view.ActualHeight) return TextViewLineVisibility.Hidden;
				return bounds.Top < 0 || bounds.Bottom > view.ActualHeight ? TextViewLineVisibility.PartiallyVisible : TextViewLineVisibility.FullyVisible;
			}
		}

		public int CharacterIndexToOffset(int characterIndex) => StartOffset + Math.Max(0, Math.Min(CharacterCount, characterIndex));
		public int OffsetToCharacterIndex(int offset) => Math.Max(StartOffset, Math.Min(EndOffset, offset)) - StartOffset;
		public bool IsVirtualCharacter(int characterIndex, bool lineTerminatorsAreVirtual) => characterIndex > CharacterCount - (lineTerminatorsAreVirtual ? 1 : 0);

		public IList<TextBounds> GetTextBounds(TextRange textRange) {
			int first = OffsetToCharacterIndex(textRange.FirstOffset), last = OffsetToCharacterIndex(textRange.LastOffset);
			Rect bounds = Bounds;
			return new[] { new TextBounds(X(first), bounds.Top, X(last) - X(first), bounds.Height) };
		}

		public TextPosition LocationToPosition(double x, LocationToPositionAlgorithm algorithm) =>
			LocationToPosition(x, algorithm, view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled);

		internal TextPosition LocationToPosition(double x, LocationToPositionAlgorithm algorithm, bool allowVirtual) {
			double column = (x + view.FirstVisibleX) / Math.Max(1, CharacterWidth);
			if (algorithm == LocationToPositionAlgorithm.Block) column = Math.Floor(column) + 0.25;
			return new TextPosition(line.Index, CharacterAt(line.Text, Math.Max(0, column), TabSize, allowVirtual));
		}

		public override string ToString() => "ViewLine[" + TextRange + "]";
	}
}
