// Stand-in (ActiproSoftware text library), written from its callers in this project:
// a text range bound to the snapshot it was taken from, translatable to later snapshots.
using System;

namespace ActiproSoftware.Text {
	public struct TextSnapshotRange : IEquatable<TextSnapshotRange> {
		public static readonly TextSnapshotRange Deleted = new TextSnapshotRange(null, TextRange.Deleted);

		public TextSnapshotRange(ITextSnapshot snapshot, int offset) : this(snapshot, new TextRange(offset)) { }
		public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset) : this(snapshot, new TextRange(startOffset, endOffset)) { }

		public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange) {
			Snapshot = snapshot;
			TextRange = textRange;
		}

		public ITextSnapshot Snapshot { get; }
		public TextRange TextRange { get; }
		public int StartOffset => TextRange.StartOffset;
		public int EndOffset => TextRange.EndOffset;
		public int Length => TextRange.Length;
		public bool IsDeleted => Snapshot == null || TextRange.IsDeleted;
		public bool IsZeroLength => TextRange.IsZeroLength;
		public TextPosition StartPosition => Snapshot.OffsetToPosition(StartOffset);
		public TextPosition EndPosition => Snapshot.OffsetToPosition(EndOffset);
		public TextPositionRange PositionRange => new TextPositionRange(StartPosition, EndPosition);
		public string Text => Snapshot.GetSubstring(TextRange);

		public bool Contains(int offset) => TextRange.Contains(offset);

		public TextSnapshotRange TranslateTo(ITextSnapshot snapshot, TextRangeTrackingModes trackingModes) {
			if (IsDeleted || snapshot == null || snapshot == Snapshot) return IsDeleted ? Deleted : new TextSnapshotRange(snapshot ?? Snapshot, TextRange);
			bool firstExpands = (trackingModes & TextRangeTrackingModes.ExpandFirstEdge) != 0;
			bool lastExpands = (trackingModes & TextRangeTrackingModes.ExpandLastEdge) != 0;
			int first = Implementation.TextDocument.TranslateOffset(Snapshot, TextRange.FirstOffset, snapshot, !firstExpands);
			int last = Implementation.TextDocument.TranslateOffset(Snapshot, TextRange.LastOffset, snapshot, lastExpands);
			if (last < first) last = first;
			if (first == last && !TextRange.IsZeroLength && (trackingModes & TextRangeTrackingModes.DeleteWhenZeroLength) != 0) return Deleted;
			return new TextSnapshotRange(snapshot, TextRange.IsNormalized ? new TextRange(first, last) : new TextRange(last, first));
		}

		public static implicit operator TextRange(TextSnapshotRange range) => range.TextRange;

		public bool Equals(TextSnapshotRange other) => Snapshot == other.Snapshot && TextRange == other.TextRange;
		public override bool Equals(object obj) => obj is TextSnapshotRange other && Equals(other);
		public override int GetHashCode() => TextRange.GetHashCode();
		public static bool operator ==(TextSnapshotRange left, TextSnapshotRange right) => left.Equals(right);
		public static bool operator !=(TextSnapshotRange left, TextSnapshotRange right) => !left.Equals(right);
		public override string ToString() => TextRange.ToString();
	}
}
