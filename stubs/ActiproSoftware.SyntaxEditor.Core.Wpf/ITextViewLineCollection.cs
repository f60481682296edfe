// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public interface ITextViewLineCollection : IReadOnlyList<ITextViewLine> {
	}
}
