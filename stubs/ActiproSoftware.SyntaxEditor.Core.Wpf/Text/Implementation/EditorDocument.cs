// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// the document an editor edits: a code document with an outlining manager.
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation;

namespace ActiproSoftware.Text.Implementation {
	public class EditorDocument : CodeDocument, IEditorDocument {
		public EditorDocument() {
			OutliningManager = new OutliningManager(this);
		}

		public IOutliningManager OutliningManager { get; }
		public OutliningMode OutliningMode { get; set; } = OutliningMode.Automatic;
	}
}
