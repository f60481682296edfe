// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Analysis {
	public interface IStructureMatchResult {
		/// <summary>True for the part the match started from.</summary>
		bool IsSource { get; }
		/// <summary>Where the caret goes to reach this part, or null.</summary>
		TextSnapshotOffset? NavigationSnapshotOffset { get; }
		TextSnapshotRange SnapshotRange { get; }
	}
}
