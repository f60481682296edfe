// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System;
using ActiproSoftware.Text.Undo;

namespace ActiproSoftware.Text {
	public interface ITextDocument {
		ITextSnapshot CurrentSnapshot { get; }
		string Text { get; set; }
		bool IsReadOnly { get; set; }
		int TabSize { get; set; }
		bool AutoConvertTabsToSpaces { get; set; }
		IUndoHistory UndoHistory { get; }
		event EventHandler<TextSnapshotChangedEventArgs> TextChanged;
		bool DeleteText(ITextChangeType type, int offset, int length);
		bool DeleteText(ITextChangeType type, int offset, int length, ITextChangeOptions options);
		bool DeleteText(ITextChangeType type, TextRange textRange, ITextChangeOptions options);
		bool InsertText(ITextChangeType type, int offset, string text);
		bool ReplaceText(ITextChangeType type, TextRange textRange, string text);
		bool ReplaceText(ITextChangeType type, TextRange textRange, string text, ITextChangeOptions options);
		bool ReplaceText(ITextChangeType type, int offset, int length, string text, ITextChangeOptions options);
		bool SetText(string text);
		bool SetText(ITextChangeType type, string text);
	}
}
