// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// the box of some characters in a view; IsYValid is false where the line is hidden.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public struct TextBounds {
		public TextBounds(double x, double y, double width, double height) {
			X = x;
			Y = y;
			Width = width;
			Height = height;
			IsYValid = true;
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
		public bool IsYValid { get; set; }
		public double Left => X;
		public double Top => Y;
		public double Right => X + Width;
		public double Bottom => Y + Height;
	}
}
