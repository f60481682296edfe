// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	/// <summary>One replacement: DeletionLength characters at StartOffset give way to InsertedText.</summary>
	public interface ITextChangeOperation {
		int StartOffset { get; }
		int DeletionLength { get; }
		int DeletionEndOffset { get; }
		string DeletedText { get; }
		string InsertedText { get; }
		int InsertionLength { get; }
		int InsertionEndOffset { get; }
		int LengthDelta { get; }
	}
}
