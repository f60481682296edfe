// Stand-in (ActiproSoftware Ribbon), written from its callers in this project.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon {
	/// <summary>The ribbon, here only the owner of the ribbon theme's resource keys.</summary>
	public class Ribbon : Control {
	}
}
