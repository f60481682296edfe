// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public interface IWordBreakFinder {
		int FindNextWordStart(TextSnapshotOffset snapshotOffset);
		int FindPreviousWordStart(TextSnapshotOffset snapshotOffset);
	}
}
