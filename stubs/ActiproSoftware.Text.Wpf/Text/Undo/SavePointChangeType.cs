// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Undo {
	/// <summary>What became of a line since the document was opened: changed (Unsaved), changed before a save, or changed back by undo (Reverted).</summary>
	public enum SavePointChangeType { None, Saved, Unsaved, Reverted }
}
