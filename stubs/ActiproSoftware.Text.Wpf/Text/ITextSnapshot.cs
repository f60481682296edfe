// Stand-in (ActiproSoftware text library), written from its callers in this project.
using ActiproSoftware.Text.Searching;

namespace ActiproSoftware.Text {
	/// <summary>An unchanging version of a document's text; line terminators are stored as a line feed.</summary>
	public interface ITextSnapshot : ITextRangeProvider {
		ITextDocument Document { get; }
		int Version { get; }
		int Length { get; }
		string Text { get; }
		char this[int offset] { get; }
		ITextSnapshotLineCollection Lines { get; }
		TextSnapshotRange SnapshotRange { get; }
		ITextChange CreateTextChange(ITextChangeType type);
		ITextChange CreateTextChange(ITextChangeType type, ITextChangeOptions options);
		ISearchResultSet FindAll(ISearchOptions options);
		ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap);
		ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap, TextRange searchRange);
		ITextSnapshotReader GetReader(int offset);
		string GetSubstring(int offset, int length);
		string GetSubstring(TextRange textRange);
		string GetSubstring(TextRange textRange, LineTerminator lineTerminator);
		string GetText(LineTerminator lineTerminator);
		TextPosition OffsetToPosition(int offset);
		int PositionToOffset(TextPosition position);
	}
}
