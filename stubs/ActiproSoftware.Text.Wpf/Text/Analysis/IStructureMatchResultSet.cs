// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Analysis {
	public interface IStructureMatchResultSet {
		IList<IStructureMatchResult> Results { get; }
	}
}
