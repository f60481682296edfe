// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	/// <summary>Options of a change made through a view, which says how the view's selection follows the change.</summary>
	public class EditorViewTextChangeOptions : TextChangeOptions {
		public EditorViewTextChangeOptions(IEditorView view) {
			View = view;
		}

		public IEditorView View { get; }

		/// <summary>Whether a caret in virtual space first fills the gap to it with whitespace.</summary>
		public bool VirtualCharacterFill { get; set; } = true;

		/// <summary>Adjusts the character range of each line of a block selection before the edit.</summary>
		public Func<IEditorViewLine, Range, Range> BlockEditRangeAdjustFunc { get; set; }
	}
}
