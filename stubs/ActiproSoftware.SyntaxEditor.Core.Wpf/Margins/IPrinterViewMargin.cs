// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins {
	public interface IPrinterViewMargin : IOrderable {
		PrinterViewMarginPlacement Placement { get; }
		FrameworkElement VisualElement { get; }
	}
}
