// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {
	public class CustomDrawElementCustomDrawEventArgs : EventArgs {
		public CustomDrawElementCustomDrawEventArgs(DrawingContext drawingContext) {
			DrawingContext = drawingContext;
		}

		public DrawingContext DrawingContext { get; }
	}
}
