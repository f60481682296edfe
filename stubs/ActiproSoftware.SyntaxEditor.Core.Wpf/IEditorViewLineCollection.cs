// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public interface IEditorViewLineCollection : IReadOnlyList<IEditorViewLine> {
		/// <summary>The number of lines not cut off at the top or bottom.</summary>
		int FullyVisibleCount { get; }
		/// <summary>The width of the widest line.</summary>
		double GetMaximumWidth();
	}
}
