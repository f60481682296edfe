// Stand-in (ActiproSoftware shared library), written from its callers in this project.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls {
	/// <summary>An expander; this stand-in opens and closes without animation.</summary>
	public class AnimatedExpander : Expander {
	}
}
