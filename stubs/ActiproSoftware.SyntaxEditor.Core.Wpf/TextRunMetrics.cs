// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>The measures of the editor's default text: the size of one space.</summary>
	public class TextRunMetrics {
		public TextRunMetrics(Size spaceSize) {
			SpaceSize = spaceSize;
		}

		public Size SpaceSize { get; }
	}
}
