// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Exporters {
	public interface ITextExporter {
		/// <summary>The clipboard format the export is for.</summary>
		string DataFormat { get; }
		object Export(ITextSnapshot snapshot, IEnumerable<TextRange> textRanges);
	}
}
