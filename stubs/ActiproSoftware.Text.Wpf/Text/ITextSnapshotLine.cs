// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public interface ITextSnapshotLine {
		ITextSnapshot Snapshot { get; }
		int Index { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int EndOffsetIncludingLineTerminator { get; }
		int Length { get; }
		bool IsFirstLine { get; }
		bool IsLastLine { get; }
		string Text { get; }
		TextRange TextRange { get; }
		TextPosition StartPosition { get; }
		TextPosition EndPosition { get; }
	}
}
