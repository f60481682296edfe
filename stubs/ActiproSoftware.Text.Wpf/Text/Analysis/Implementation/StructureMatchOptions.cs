// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Analysis.Implementation {
	public class StructureMatchOptions {
		/// <summary>True when the match is asked for to move the caret, not to highlight.</summary>
		public bool IsNavigationRequest { get; set; }
	}
}
