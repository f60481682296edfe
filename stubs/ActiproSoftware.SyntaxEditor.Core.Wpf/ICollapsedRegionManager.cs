// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>Knows the text ranges of a view that collapsed outlining nodes hide.</summary>
	public interface ICollapsedRegionManager {
		/// <summary>The hidden range around the offset, or a deleted range.</summary>
		TextSnapshotRange GetCollapsedRange(TextSnapshotOffset snapshotOffset);
		NormalizedTextSnapshotRangeCollection GetCollapsedRanges(TextSnapshotRange snapshotRange);
	}
}
