// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	public static class SpanGeometryBuilder {
		/// <summary>The full-width boxes of the visible lines that the range touches, or null when it touches none.</summary>
		public static Geometry GetIntersectingLineGeometry(IEditorView view, TextRange textRange) {
			var group = new GeometryGroup();
			double width = view.TextAreaViewportBounds.Width;
			foreach (IEditorViewLine line in view.VisibleViewLines) {
				if (!line.TextRangeIncludingLineTerminator.IntersectsWith(textRange)) continue;
				Rect bounds = line.Bounds;
				group.Children.Add(new RectangleGeometry(new Rect(0, bounds.Top - line.TopMargin, width, bounds.Height + line.TopMargin + line.BottomMargin)));
			}
			return group.Children.Count > 0 ? group : null;
		}
	}
}
