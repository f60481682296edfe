// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// runs recorded actions one after the other.
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class MacroAction : EditActionBase {
		private readonly List<IEditAction> actions;

		public MacroAction(IEnumerable<IEditAction> actions) {
			this.actions = new List<IEditAction>(actions);
		}

		public IList<IEditAction> Actions => actions.AsReadOnly();

		public override void Execute(IEditorView view) {
			foreach (IEditAction action in actions)
				if (action.CanExecute(view)) action.Execute(view);
		}
	}
}
