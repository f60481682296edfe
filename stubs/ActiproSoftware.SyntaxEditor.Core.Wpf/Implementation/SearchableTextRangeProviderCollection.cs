// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	/// <summary>A list of items with text ranges, kept in offset order by those who add them.</summary>
	public class SearchableTextRangeProviderCollection<T> : List<T> where T : ITextRangeProvider {
	}
}
