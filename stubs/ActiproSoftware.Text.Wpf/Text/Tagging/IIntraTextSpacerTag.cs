// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Windows;

namespace ActiproSoftware.Text.Tagging {
	/// <summary>Asks for space of the given size at the tagged offset, found again by its key.</summary>
	public interface IIntraTextSpacerTag : ITag {
		object Key { get; }
		Size Size { get; }
		double Baseline { get; }
	}
}
