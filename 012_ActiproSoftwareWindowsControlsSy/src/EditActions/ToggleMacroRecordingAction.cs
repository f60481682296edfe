using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a toggle macro recording edit action.
	/// </summary>
	public class ToggleMacroRecordingAction : EditActionBase {
		
		/// <summary>
		/// Gets whether an action can be recorded to a macro.
		/// </summary>
		public override bool CanRecordInMacro {
			// Not recorded, so replaying a macro cannot start or stop recording.
			get { return false; }
		}

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Any state other than Stopped, including Paused, ends the recording.
			if (view.SyntaxEditor.MacroRecording.State == MacroRecordingState.Stopped)
				view.SyntaxEditor.MacroRecording.Record();
			else
				view.SyntaxEditor.MacroRecording.Stop();
		}
	}
}
