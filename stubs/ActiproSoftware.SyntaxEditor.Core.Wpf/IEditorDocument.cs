// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A code document as an editor shows it, with its outlining.</summary>
	public interface IEditorDocument : ICodeDocument {
		IOutliningManager OutliningManager { get; }
		/// <summary>The outlining the document allows.</summary>
		OutliningMode OutliningMode { get; set; }
	}
}
