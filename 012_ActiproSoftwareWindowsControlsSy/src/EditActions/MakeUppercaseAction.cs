using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents an edit action to convert the selection to uppercase.
	/// </summary>
	public class MakeUppercaseAction : ChangeCharacterCasingAction {

		/// <summary>
		/// Gets the casing to apply when executed.
		/// </summary>
		protected override CharacterCasing Casing {
			// This casing value drives the shared casing logic of the base action.
			get { return CharacterCasing.Upper; }
		}
	}
}
