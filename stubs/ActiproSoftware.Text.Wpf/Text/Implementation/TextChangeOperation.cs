// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Implementation {
	public class TextChangeOperation : ITextChangeOperation {
		public TextChangeOperation(int startOffset, int deletionLength, string insertedText, string deletedText) {
			StartOffset = startOffset;
			DeletionLength = deletionLength;
			InsertedText = insertedText ?? string.Empty;
			DeletedText = deletedText;
		}

		public int StartOffset { get; }
		public int DeletionLength { get; }
		public int DeletionEndOffset => StartOffset + DeletionLength;
		public string DeletedText { get; }
		public string InsertedText { get; }
		public int InsertionLength => InsertedText.Length;
		public int InsertionEndOffset => StartOffset + InsertionLength;
		public int LengthDelta => InsertionLength - DeletionLength;
		public override string ToString() => "TextChangeOperation[" + StartOffset + ", -" + DeletionLength + ", +" + InsertionLength + "]";
	}
}
