// Stand-in (ActiproSoftware Ribbon), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.Ribbon.Controls {
	/// <summary>A button with a popup; this stand-in has no separate arrow part.</summary>
	public class SplitButton : PopupButton {
	}
}
