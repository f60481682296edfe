// Stand-in (ActiproSoftware text library), written from its callers in this project:
// an offset bound to the snapshot it was taken from.
using System;

namespace ActiproSoftware.Text {
	public struct TextSnapshotOffset : IEquatable<TextSnapshotOffset> {
		public TextSnapshotOffset(ITextSnapshot snapshot, int offset) {
			Snapshot = snapshot;
			Offset = offset;
		}

		public ITextSnapshot Snapshot { get; }
		public int Offset { get; }
		public bool IsDeleted => Snapshot == null || Offset < 0;
		public TextPosition Position => Snapshot.OffsetToPosition(Offset);

		public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot, TextOffsetTrackingMode trackingMode) =>
			new TextSnapshotOffset(snapshot, Implementation.TextDocument.TranslateOffset(Snapshot, Offset, snapshot, trackingMode == TextOffsetTrackingMode.Positive));

		public static explicit operator int(TextSnapshotOffset snapshotOffset) => snapshotOffset.Offset;

		public bool Equals(TextSnapshotOffset other) => Snapshot == other.Snapshot && Offset == other.Offset;
		public override bool Equals(object obj) => obj is TextSnapshotOffset other && Equals(other);
		public override int GetHashCode() => Offset;
		public static bool operator ==(TextSnapshotOffset left, TextSnapshotOffset right) => left.Equals(right);
		public static bool operator !=(TextSnapshotOffset left, TextSnapshotOffset right) => !left.Equals(right);
		public override string ToString() => Offset.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
