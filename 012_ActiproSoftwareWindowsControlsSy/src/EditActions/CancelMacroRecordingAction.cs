using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a cancel macro recording edit action.
	/// </summary>
	public class CancelMacroRecordingAction : EditActionBase {
		
		/// <summary>
		/// Gets whether an action can be recorded to a macro.
		/// </summary>
		public override bool CanRecordInMacro {
			// Macro control actions are not recorded, so replaying a macro cannot change the
			// recording state.
			get { return false; }
		}

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="CanExecute"]/*' />
		public override bool CanExecute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Only a recording that is active or paused can be cancelled.
			switch (view.SyntaxEditor.MacroRecording.State) {
				case MacroRecordingState.Paused:
				case MacroRecordingState.Recording:
					return true;
			}
			return false;
		}

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			view.SyntaxEditor.MacroRecording.Cancel();
		}
	}
}
