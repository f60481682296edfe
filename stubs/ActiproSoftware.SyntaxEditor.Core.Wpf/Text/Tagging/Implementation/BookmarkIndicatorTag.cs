// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// marks a bookmarked line with a small blue box in the indicator margin.
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace ActiproSoftware.Text.Tagging.Implementation {
	public class BookmarkIndicatorTag : IIndicatorTag {
		public FrameworkElement CreateGlyph(ITextViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, Rect bounds) {
			double size = System.Math.Max(4, System.Math.Min(bounds.Width, bounds.Height) - 4);
			return new Rectangle { Width = size, Height = size, RadiusX = 2, RadiusY = 2, Fill = Brushes.SteelBlue, Stroke = Brushes.Navy };
		}
	}
}
