using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents an edit action to capitalize the words in the selection.
	/// </summary>
	public class CapitalizeAction : ChangeCharacterCasingAction {

		/// <summary>
		/// Gets the casing to apply when executed.
		/// </summary>
		protected override CharacterCasing Casing {
			// This casing value drives the shared casing logic of the base action.
			get { return CharacterCasing.Capitalize; }
		}
	}
}
