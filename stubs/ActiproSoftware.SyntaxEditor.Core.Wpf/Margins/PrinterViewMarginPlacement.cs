// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins {
	public enum PrinterViewMarginPlacement { Left, Top, Right, Bottom }
}
