// Stand-in (ActiproSoftware shared library), written from its callers in this project.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls {
	/// <summary>A list whose items are chosen one at a time, as with radio buttons; its style may show them so.</summary>
	public class RadioButtonList : ListBox {
		public RadioButtonList() {
			SelectionMode = SelectionMode.Single;
		}
	}
}
