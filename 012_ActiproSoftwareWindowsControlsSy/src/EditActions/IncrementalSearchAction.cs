namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Searching;

	/// <summary>
	/// Performs an incremental search forward for the next match.
	/// </summary>
	public class IncrementalSearchAction : EditActionBase {

		/// <summary>
		/// Executes the action in the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> being operated against.</param>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</exception>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			// The false argument is handed straight to the searcher and is not interpreted here.
			view.Searcher.FindNextIncremental(false);
		}
	}
}
