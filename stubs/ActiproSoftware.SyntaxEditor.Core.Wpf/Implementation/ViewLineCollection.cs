// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	internal class ViewLineCollection : List<IEditorViewLine>, IEditorViewLineCollection, ITextViewLineCollection {
		public int FullyVisibleCount => this.Count<IEditorViewLine>(l => l.Visibility == TextViewLineVisibility.FullyVisible);
		public double GetMaximumWidth() => this.Select<IEditorViewLine, double>(l => l.Size.Width).DefaultIfEmpty(0).Max();
		ITextViewLine IReadOnlyList<ITextViewLine>.this[int index] => this[index];
		IEnumerator<ITextViewLine> IEnumerable<ITextViewLine>.GetEnumerator() => ((IEnumerable<IEditorViewLine>)this).Cast<ITextViewLine>().GetEnumerator();
	}
}
