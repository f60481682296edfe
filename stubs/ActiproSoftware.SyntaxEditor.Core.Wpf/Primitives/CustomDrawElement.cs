// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {
	/// <summary>An element whose drawing is done by the handlers of its CustomDraw event.</summary>
	public class CustomDrawElement : FrameworkElement {
		public event EventHandler<CustomDrawElementCustomDrawEventArgs> CustomDraw;

		protected override void OnRender(DrawingContext drawingContext) {
			base.OnRender(drawingContext);
			CustomDraw?.Invoke(this, new CustomDrawElementCustomDrawEventArgs(drawingContext));
		}
	}
}
