// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text {
	public interface ITextChange {
		ITextDocument Document { get; }
		ITextSnapshot Snapshot { get; }
		ITextChangeType Type { get; }
		ITextChangeOptions Options { get; }
		IList<ITextChangeOperation> Operations { get; }
		/// <summary>The index of the last operation that replaced the whole text, or -1.</summary>
		int LastTextReplacementOperationIndex { get; }
		void DeleteText(int offset, int length);
		void DeleteText(TextRange textRange);
		void InsertText(int offset, string text);
		void ReplaceText(int offset, int length, string text);
		void ReplaceText(TextRange textRange, string text);
		bool Apply();
	}
}
