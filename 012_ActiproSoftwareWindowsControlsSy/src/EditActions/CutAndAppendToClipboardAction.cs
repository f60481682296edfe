namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a cut to clipboard edit action that appends the result to any existing text already on the clipboard.
	/// </summary>
	public class CutAndAppendToClipboardAction : CutToClipboardAction {
		
		/// <summary>
		/// Gets whether the clip board data should be appended.
		/// </summary>
		protected override bool Append {
			// Makes PerformCutCopy prefix the current clipboard text to the cut text.
			get { return true; }
		}
	}
}
