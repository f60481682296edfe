// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Searching;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A view in which the user edits the document.</summary>
	public interface IEditorView : ITextView {
		IEditorViewSelection Selection { get; }
		IEditorViewLine CurrentViewLine { get; }
		EditorViewPlacement Placement { get; }
		IEditorViewPositionFinder PositionFinder { get; }
		IEditorViewScroller Scroller { get; }
		IEditorViewSearcher Searcher { get; }
		string SelectedText { get; }
		int FirstVisibleX { get; set; }
		new IEditorViewLineCollection VisibleViewLines { get; }
		FrameworkElement VisualElement { get; }
		void Activate();
		bool Focus();
		bool DeleteSelectedText(ITextChangeType type, ITextChangeOptions options);
		bool ExecuteEditAction(IEditAction action);
		int FindNextWordStart();
		int FindPreviousWordStart();
		int GetCharacterColumn(int offset);
		int GetCharacterColumn(TextPosition position);
		IEditorViewLine GetViewLine(int offset);
		IEditorViewLine GetViewLine(TextPosition position);
		IEditorViewLine GetViewLine(IEditorViewLine viewLine, int lineDelta);
		/// <summary>The whitespace that fills the line from its end up to a position in virtual space, or an empty string.</summary>
		string GetVirtualCharacterFillString(TextPosition position, bool lineTerminatorsAreVirtual);
		bool IsVirtualCharacter(TextPosition position, bool lineTerminatorsAreVirtual);
		bool IsVirtualLine(int line);
		TextPosition LocationToPosition(Point location, LocationToPositionAlgorithm algorithm);
		bool ReplaceSelectedText(ITextChangeType type, string text, ITextChangeOptions options);
		void StartMouseSelection(MouseButtonEventArgs e);
	}
}
