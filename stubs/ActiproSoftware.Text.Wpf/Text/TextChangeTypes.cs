// Stand-in (ActiproSoftware text library), written from its callers in this project:
// the kinds of change the callers name.
namespace ActiproSoftware.Text {
	public static class TextChangeTypes {
		public static readonly ITextChangeType AutoIndent = new Implementation.TextChangeType("AutoIndent", "Auto-indent");
		public static readonly ITextChangeType ChangeCharacterCasing = new Implementation.TextChangeType("ChangeCharacterCasing", "Change casing");
		public static readonly ITextChangeType Custom = new Implementation.TextChangeType("Custom", "Change");
		public static readonly ITextChangeType Cut = new Implementation.TextChangeType("Cut", "Cut");
		public static readonly ITextChangeType Delete = new Implementation.TextChangeType("Delete", "Delete");
		public static readonly ITextChangeType DuplicateLine = new Implementation.TextChangeType("DuplicateLine", "Duplicate line");
		public static readonly ITextChangeType Indent = new Implementation.TextChangeType("Indent", "Indent");
		public static readonly ITextChangeType MoveSelectedLinesDown = new Implementation.TextChangeType("MoveSelectedLinesDown", "Move lines down");
		public static readonly ITextChangeType MoveSelectedLinesUp = new Implementation.TextChangeType("MoveSelectedLinesUp", "Move lines up");
		public static readonly ITextChangeType Outdent = new Implementation.TextChangeType("Outdent", "Outdent");
		public static readonly ITextChangeType Paste = new Implementation.TextChangeType("Paste", "Paste");
		public static readonly ITextChangeType Redo = new Implementation.TextChangeType("Redo", "Redo");
		public static readonly ITextChangeType TextReplacement = new Implementation.TextChangeType("TextReplacement", "Replace text");
		public static readonly ITextChangeType TrimTrailingWhitespace = new Implementation.TextChangeType("TrimTrailingWhitespace", "Trim trailing whitespace");
		public static readonly ITextChangeType Typing = new Implementation.TextChangeType("Typing", "Typing");
		public static readonly ITextChangeType Undo = new Implementation.TextChangeType("Undo", "Undo");
	}
}
