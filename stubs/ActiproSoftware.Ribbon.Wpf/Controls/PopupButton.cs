// Stand-in (ActiproSoftware Ribbon), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.Ribbon.Controls {
	public class PopupButton : Primitives.PopupButtonBase {
	}
}
