// Stand-in (ActiproSoftware Views), written from its callers in this project.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Views {
	/// <summary>A wrap panel; this stand-in moves its children without animation.</summary>
	public class AnimatedWrapPanel : WrapPanel {
	}
}
