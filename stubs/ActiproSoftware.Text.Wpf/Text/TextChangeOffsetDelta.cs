// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	/// <summary>How operation offsets are read. None: as given. SequentialOnly: taken in the change's snapshot and moved past the earlier operations of the change.</summary>
	public enum TextChangeOffsetDelta { None, SequentialOnly }
}
