// Stand-in (ActiproSoftware shared library), written from its callers in this project.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls {
	/// <summary>A progress bar; this stand-in moves without animation.</summary>
	public class AnimatedProgressBar : ProgressBar {
	}
}
