// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class EditorSnapshotChangedEventArgs : TextSnapshotChangedEventArgs {
		public EditorSnapshotChangedEventArgs(TextSnapshotChangedEventArgs e) : base(e.OldSnapshot, e.NewSnapshot, e.TextChange) { }
	}
}
