using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a pause/resume macro recording edit action.
	/// </summary>
	public class PauseResumeMacroRecordingAction : EditActionBase {
		
		/// <summary>
		/// Gets whether an action can be recorded to a macro.
		/// </summary>
		public override bool CanRecordInMacro {
			// Not recorded, so replaying a macro cannot pause or resume recording.
			get { return false; }
		}

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="CanExecute"]/*' />
		public override bool CanExecute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Available only while recording or paused.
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

			// Switches between Recording and Paused; in the Stopped state nothing happens.
			switch (view.SyntaxEditor.MacroRecording.State) {
				case MacroRecordingState.Paused:
					view.SyntaxEditor.MacroRecording.Resume();
					break;
				case MacroRecordingState.Recording:
					view.SyntaxEditor.MacroRecording.Pause();
					break;
			}
		}
	}
}
