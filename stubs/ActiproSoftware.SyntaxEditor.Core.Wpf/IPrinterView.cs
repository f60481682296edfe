// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A view that lays out the document for printing.</summary>
	public interface IPrinterView : ITextView {
	}
}
