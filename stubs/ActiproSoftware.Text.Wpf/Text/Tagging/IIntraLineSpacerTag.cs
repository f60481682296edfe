// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Tagging {
	/// <summary>Asks for space above or below the line that holds the tagged text.</summary>
	public interface IIntraLineSpacerTag : ITag {
		double TopMargin { get; }
		double BottomMargin { get; }
	}
}
