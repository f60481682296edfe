// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// records the edit actions run in an editor's views into a macro that can be run again.
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class MacroRecording {
		private List<IEditAction> actions;

		public MacroRecordingState State { get; private set; }

		/// <summary>The macro of the last finished recording, or null.</summary>
		public MacroAction LastMacroAction { get; private set; }

		public void Record() {
			actions = new List<IEditAction>();
			State = MacroRecordingState.Recording;
		}

		public void Pause() {
			if (State == MacroRecordingState.Recording) State = MacroRecordingState.Paused;
		}

		public void Resume() {
			if (State == MacroRecordingState.Paused) State = MacroRecordingState.Recording;
		}

		public void Stop() {
			if (State == MacroRecordingState.Stopped) return;
			LastMacroAction = new MacroAction(actions);
			Cancel();
		}

		public void Cancel() {
			actions = null;
			State = MacroRecordingState.Stopped;
		}

		/// <summary>Adds an action run while recording, if it may be recorded.</summary>
		internal void OnActionExecuted(IEditAction action) {
			if (State == MacroRecordingState.Recording && action.CanRecordInMacro) actions.Add(action);
		}
	}
}
