// Stand-in (ActiproSoftware text library), written from its callers in this project.
using ActiproSoftware.Text.Analysis.Implementation;

namespace ActiproSoftware.Text.Analysis {
	/// <summary>Finds the brackets or other pairs that belong with the one at an offset.</summary>
	public interface IStructureMatcher {
		IStructureMatchResultSet Match(TextSnapshotOffset snapshotOffset, StructureMatchOptions options);
	}
}
