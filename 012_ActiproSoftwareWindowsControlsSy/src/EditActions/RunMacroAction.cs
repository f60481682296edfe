using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a run macro edit action.
	/// </summary>
	public class RunMacroAction : EditActionBase {
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="CanExecute"]/*' />
		public override bool CanExecute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Disabled while recording or paused, and when nothing has been recorded yet.
			return ((view.SyntaxEditor.MacroRecording.State == MacroRecordingState.Stopped) && (view.SyntaxEditor.MacroRecording.LastMacroAction != null));
		}

		/// <summary>
		/// Gets whether an action can be recorded to a macro.
		/// </summary>
		public override bool CanRecordInMacro {
			// Not recorded, so a macro cannot replay itself.
			get { return false; }
		}

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// The macro runs on the editor's active view, not necessarily the view passed in.
			MacroAction action = view.SyntaxEditor.MacroRecording.LastMacroAction;
			if (action != null)
				view.SyntaxEditor.ActiveView.ExecuteEditAction(action);
		}
	}
}
