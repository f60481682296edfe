// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Implementation {
	public class TextSnapshotLine : ITextSnapshotLine {
		public TextSnapshotLine(ITextSnapshot snapshot, int index, int startOffset, int endOffset) {
			Snapshot = snapshot;
			Index = index;
			StartOffset = startOffset;
			EndOffset = endOffset;
		}

		public ITextSnapshot Snapshot { get; }
		public int Index { get; }
		public int StartOffset { get; }
		public int EndOffset { get; }
		public int EndOffsetIncludingLineTerminator => IsLastLine ? EndOffset : EndOffset + 1;
		public int Length => EndOffset - StartOffset;
		public bool IsFirstLine => Index == 0;
		public bool IsLastLine => EndOffset == Snapshot.Length;
		public string Text => Snapshot.GetSubstring(TextRange);
		public TextRange TextRange => new TextRange(StartOffset, EndOffset);
		public TextPosition StartPosition => new TextPosition(Index, 0);
		public TextPosition EndPosition => new TextPosition(Index, Length);
		public override string ToString() => "TextSnapshotLine[" + Index + ": " + TextRange + "]";
	}
}
