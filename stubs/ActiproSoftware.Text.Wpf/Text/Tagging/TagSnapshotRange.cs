// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Tagging {
	public class TagSnapshotRange<T> where T : ITag {
		public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag) {
			SnapshotRange = snapshotRange;
			Tag = tag;
		}

		public TextSnapshotRange SnapshotRange { get; }
		public T Tag { get; }
		public override string ToString() => "TagSnapshotRange[" + SnapshotRange + ", " + Tag + "]";
	}
}
