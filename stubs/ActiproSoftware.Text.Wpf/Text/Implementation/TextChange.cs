// Stand-in (ActiproSoftware text library), written from its callers in this project:
// collects operations against one snapshot and applies them to the document in one step.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Implementation {
	public class TextChange : ITextChange {
		private readonly TextDocument document;

		public TextChange(TextDocument document, ITextSnapshot snapshot, ITextChangeType type, ITextChangeOptions options) {
			this.document = document;
			Snapshot = snapshot;
			Type = type ?? TextChangeTypes.Custom;
			Options = options ?? new TextChangeOptions();
		}

		public ITextDocument Document => document;
		public ITextSnapshot Snapshot { get; }
		public ITextChangeType Type { get; }
		public ITextChangeOptions Options { get; }
		/// <summary>Before Apply the operations as given; after it as applied, each in the text the earlier ones left.</summary>
		public IList<ITextChangeOperation> Operations { get; internal set; } = new List<ITextChangeOperation>();
		public int LastTextReplacementOperationIndex { get; internal set; } = -1;

		public void DeleteText(int offset, int length) => ReplaceText(offset, length, null);
		public void DeleteText(TextRange textRange) => ReplaceText(textRange, null);
		public void InsertText(int offset, string text) => ReplaceText(offset, 0, text);
		public void ReplaceText(TextRange textRange, string text) => ReplaceText(textRange.FirstOffset, textRange.AbsoluteLength, text);

		public void ReplaceText(int offset, int length, string text) {
			if (offset == 0 && length == Snapshot.Length && length > 0)
				LastTextReplacementOperationIndex = Operations.Count;
			Operations.Add(new TextChangeOperation(offset, length, TextDocument.NormalizeLineTerminators(text), null));
		}

		/// <summary>False when nothing is to change, or the document is read-only and the options ask to check that.</summary>
		public bool Apply() => document.ApplyChange(this);
	}
}
