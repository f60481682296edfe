// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Undo {
	public interface IUndoHistory {
		bool CanUndo { get; }
		bool CanRedo { get; }
		bool Undo();
		bool Redo();
		/// <summary>Records the selection that the last change left, with that change.</summary>
		void ApplySelectionPositionRange(TextPositionRange positionRange);
		SavePointChangeType GetChangeTypeForLineRange(int startLine, int endLine);
	}
}
