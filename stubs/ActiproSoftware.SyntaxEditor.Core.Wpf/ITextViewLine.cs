// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Undo;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>One line of a view: a document line, or a part of one when words wrap.</summary>
	public interface ITextViewLine {
		double Baseline { get; }
		double BottomMargin { get; }
		double TopMargin { get; }
		Rect Bounds { get; }
		Size Size { get; }
		int CharacterCount { get; }
		int DisplayLineNumber { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int EndOffsetIncludingLineTerminator { get; }
		TextPosition StartPosition { get; }
		TextPosition EndPosition { get; }
		TextPositionRange PositionRange { get; }
		int FirstNonWhitespaceCharacterIndex { get; }
		int FirstNonWhitespaceOffset { get; }
		bool HasHardLineBreak { get; }
		bool IsLastLine { get; }
		SavePointChangeType SavePointChangeType { get; }
		TextSnapshotRange SnapshotRange { get; }
		TextSnapshotRange SnapshotRangeIncludingLineTerminator { get; }
		TextRange TextRange { get; }
		TextRange TextRangeIncludingLineTerminator { get; }
		double TranslationY { get; }
		TextViewLineVisibility Visibility { get; }
		int WordWrapIndex { get; }
		int CharacterIndexToOffset(int characterIndex);
		IList<TextBounds> GetTextBounds(TextRange textRange);
		int OffsetToCharacterIndex(int offset);
	}
}
